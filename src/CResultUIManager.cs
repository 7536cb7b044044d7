/*
 * Shows the end-of-round result screen, then either returns to the title scene or saves the score
 * and, unless ads are off, sends it to a server. Awake reads the best record from save slot 0 and
 * compares it with the round's static counters. It then draws each counter as digit textures.
 * Escape calls AcceptButton, which opens a name popup whose text field OnGUI draws while
 * m_isShowPopUp is set. SaveRanking or NoSave then closes the popup. SaveRanking runs the Save
 * coroutine behind a blind, and a network failure hides the blind and shows a timed error popup so
 * the player can try again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class CResultUIManager : MonoBehaviour
{
	public GUISkin	m_Skin;

	/// <summary>
	/// Digit images indexed by value, so entry n is drawn for digit n; every Set method indexes it
	/// with 0 through 9, so it needs ten entries.
	/// </summary>
	public Texture2D[]	m_texNumber;

	public GameObject	m_Perfect;
	public GameObject	m_Good;
	public GameObject	m_Bad;
	public GameObject	m_Fail;
	public GameObject	m_Combo;
	public GameObject	m_TotalScore;
	public GameObject	m_HighScore;
	public GameObject	m_NewRecord;
	public GameObject	m_PopUp;
	public GameObject	m_PopUp2;
	public GameObject	m_Blind;

	/// <summary>
	/// Round results kept as static fields, so they outlive this component and are read in Awake;
	/// the Set methods clamp them in place to what the digit slots can show.
	/// </summary>
	public static int	m_nPerfect = 0;
	public static int	m_nGood = 0;
	public static int	m_nBad = 0;
	public static int	m_nFail = 0;
	public static int	m_nCombo = 0;
	public static int	m_nTotalScore = 0;
	public static int	m_nTotalLevel = 0;
	/// <summary>
	/// Best record shown on screen: loaded from save slot 0 in Awake and replaced by the round's
	/// score and level when the round beats it.
	/// </summary>
	public static int	m_nHighScore = 0;
	public static int	m_nHighLevel = 0;

	/// <summary>
	/// While true, OnGUI draws the name text field.
	/// </summary>
	bool	m_isShowPopUp = false;

	/// <summary>
	/// Set once the local save has completed, so a retry after a network failure does not write the
	/// record again.
	/// </summary>
	bool		m_isSave = false;
	string		m_szName = string.Empty;

	void	Awake()
	{
		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlayBGM(Define.BGM_RESULT);
		}

		CSaveData save = CXMLManager.GetSaveData(0);

		m_nHighScore = save.m_nScore;
		m_nHighLevel = save.m_bLevel;
		// Only a strictly higher score counts as a new record, and a tie also keeps the saved
		// level. For example, a saved 5000 at level 3 against a round of 5000 at level 4 still
		// shows level 3.
		if (m_nHighScore < m_nTotalScore)
		{
			m_nHighScore = m_nTotalScore;
			m_nHighLevel = m_nTotalLevel;
			m_NewRecord.SetActiveRecursively(true);
		}
		else
		{
			m_NewRecord.SetActiveRecursively(false);
		}


		// Passing true includes inactive children, so the popup's text is set even while the popup
		// object is inactive.
		GUIText[]	aPopUpText = m_PopUp.GetComponentsInChildren<GUIText>(true);
		foreach (GUIText tmpText in aPopUpText)
		{
			if (tmpText.name == "Text")
			{
				tmpText.text = CLodingUIManager.m_isEnglish ?
											Define.MESSAGE_ENG_05 : Define.MESSAGE_KOR_05;
			}
		}


		SetPerfect();
		SetGood();
		SetBad();
		SetFail();
		SetCombo();
		SetTotalScore();
		SetHighScore();

		// Prefills the name field with the stored player name.
		m_szName = CXMLManager.GetPlayerName();
	}

	// Use this for initialization
	void	Start ()
	{
		m_isShowPopUp = false;
		m_isSave = false;

		CADMobManager.EnableAds();
	}
	
	// Update is called once per frame
	void	Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			AcceptButton();
		}
	}
	
	void	OnGUI()
	{
		GUI.skin		= m_Skin;
		// Scales all GUI coordinates from a fixed 800x480 layout to the actual screen, so the text
		// field rectangle below is in that virtual space; on a 1600x960 screen it lands at 600,444
		// and is 400 by 80.
		GUI.matrix		= Matrix4x4.TRS(Vector3.zero,
										Quaternion.identity,
										new Vector3(Screen.width / 800.0f, Screen.height / 480.0f, 1.0f));
		GUI.depth		= 0;

		if (m_isShowPopUp == true)
		{
			// Maximum name length in characters: 12 in English, 8 otherwise.
			int	nName = (CLodingUIManager.m_isEnglish == true ? 12 : 8);

			m_szName = GUI.TextArea(new Rect(300.0f, 222.0f, 200.0f, 40.0f),
									m_szName, nName, "Font_16");
			// Strips spaces every frame, so a typed space vanishes right away and the saved name
			// never holds one.
			m_szName = m_szName.Replace(" ", string.Empty);
		}
	}

	void	AcceptButton()
	{
		// Ignored while the name popup is already up, a save is under way behind the blind or a
		// scene load is in progress, so a repeated Escape or tap cannot reopen it mid-transition.
		if (m_PopUp.active == true || m_Blind.active == true || CLodingUIManager.m_LodingProcess != null)	{ return; }

		// Makes OnGUI start drawing the name field over the popup.
		m_isShowPopUp = true;

		m_PopUp.SetActiveRecursively(true);

		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}
	}

	void	SaveRanking()
	{
		// Stops the text field first so m_szName is not edited further while Save reads it.
		m_isShowPopUp = false;

		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		m_PopUp.SetActiveRecursively(false);

		// The blind stays active for the whole coroutine and blocks AcceptButton. Only
		// ConnectServerFail clears it; the success path leaves it up while the title scene loads.
		m_Blind.SetActiveRecursively(true);

		StartCoroutine(Save());
	}

	IEnumerator	Save()
	{
		if (m_isSave == false)
		{
			CSaveData	data = new CSaveData();
			data.m_nPhoneID = 111;
			data.m_szName = m_szName;
			data.m_bLevel = (byte)m_nTotalLevel;
			data.m_nScore = m_nTotalScore;
			// Waits for the local save to finish before marking it done; the phone ID written is a
			// fixed value.
			yield return CXMLManager.SaveData(data);

			m_isSave = true;
		}


		// With ads turned off, the online submission is skipped entirely and the title scene loads
		// right after the local save.
		if (CLodingUIManager.m_isNoAD == false)
		{
			string	szIdentifier = Application.isEditor == true ?
										"editoruser" : SystemInfo.deviceUniqueIdentifier;

			// Connects only when not already connected, so a retry reuses an existing connection;
			// a failed connect ends the coroutine.
			if (NetManager.m_isConnect == false && NetManager._ServerConnect() == false)
			{
				ConnectServerFail();
				yield break;
			}

			// Gives the new connection a second before the login request is sent.
			yield return new WaitForSeconds(1.0f);

			if (NetManager.m_isLogIn == false && NetManager._ConnectReq(1, szIdentifier) == false)
			{
				ConnectServerFail();
				yield break;
			}

			float	fTime = 0.0f;
			// Polls login every half second for up to 15 seconds, counting each wait and its frame.
			while (fTime < 15.0f)
			{
				fTime += Time.deltaTime;

				if (NetManager.m_isLogIn == true)
				{
					string	szNation = (Application.platform == RuntimePlatform.Android ?
													CADMobManager.GetCountry() : "KR");

					// A country missing from the map sends -1, which the uint cast turns into
					// 4294967295.
					uint	dwNationCode = (uint)(CLodingUIManager.m_mapNationCode.ContainsKey(szNation) == true ?
													(int)CLodingUIManager.m_mapNationCode[szNation] : -1);

					if (NetManager._GameRecordReq(	1,
													m_szName,
													(uint)m_nTotalScore,
													(uint)m_nTotalLevel,
													szNation,
													dwNationCode) == false)
					{
						ConnectServerFail();
						yield break;
					}

					// Leaves the loop right after a successful record request, with fTime still
					// under 15, so the timeout check below passes.
					break;
				}

				yield return new WaitForSeconds(0.5f);
				fTime += 0.5f;
			}

			if (fTime > 15.0f)
			{
				ConnectServerFail();
				yield break;
			}
		}

		// Reached after a successful submission, or directly when online submission is skipped.
		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("TitleScene"));
	}

	/// <summary>
	/// Ends a failed submission. It hides the blind so AcceptButton works again, shows the error
	/// popup with a localized message, and hides that popup two seconds later through HidePopUp.
	/// </summary>
	void	ConnectServerFail()
	{
		m_Blind.SetActiveRecursively(false);


		m_PopUp2.SetActiveRecursively(true);

		GUIText[]	aPopUpText = m_PopUp2.GetComponentsInChildren<GUIText>(true);
		foreach (GUIText tmpText in aPopUpText)
		{
			if (tmpText.name == "Text")
			{
				tmpText.text = CLodingUIManager.m_isEnglish ?
											Define.MESSAGE_ENG_07 : Define.MESSAGE_KOR_07;
			}
		}

		Invoke("HidePopUp", 2.0f);
	}

	void	HidePopUp()
	{
		m_PopUp2.SetActiveRecursively(false);
	}

	/// <summary>
	/// Leaves without saving: closes the name field, turns ads off and loads the title scene.
	/// </summary>
	void	NoSave()
	{
		m_isShowPopUp = false;

		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		CADMobManager.DisableAds();

		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("TitleScene"));
	}
	
	/// <summary>
	/// Clamps to 999 and splits the value into three digits, e.g. 457 gives 4, 5 and 7. Child
	/// textures are matched by name, checking 100 before 10 before 1, because a name holding 100
	/// also contains 10 and 1. SetGood, SetBad, SetFail and SetCombo repeat this for their own
	/// counter and object.
	/// </summary>
	void	SetPerfect()
	{
		if (m_nPerfect > 999)	{ m_nPerfect = 999; }

		int	nHundreds = m_nPerfect / 100;
		int	nTens = (m_nPerfect % 100) / 10;
		int	nUnits = m_nPerfect % 10;

		GUITexture[]	aNumber = m_Perfect.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
	void	SetGood()
	{
		if (m_nGood > 999)	{ m_nGood = 999; }

		int	nHundreds = m_nGood / 100;
		int	nTens = (m_nGood % 100) / 10;
		int	nUnits = m_nGood % 10;

		GUITexture[]	aNumber = m_Good.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
	void	SetBad()
	{
		if (m_nBad > 999)	{ m_nBad = 999; }

		int	nHundreds = m_nBad / 100;
		int	nTens = (m_nBad % 100) / 10;
		int	nUnits = m_nBad % 10;

		GUITexture[]	aNumber = m_Bad.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
	void	SetFail()
	{
		if (m_nFail > 999)	{ m_nFail = 999; }

		int	nHundreds = m_nFail / 100;
		int	nTens = (m_nFail % 100) / 10;
		int	nUnits = m_nFail % 10;

		GUITexture[]	aNumber = m_Fail.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
	void	SetCombo()
	{
		if (m_nCombo > 999)	{ m_nCombo = 999; }

		int	nHundreds = m_nCombo / 100;
		int	nTens = (m_nCombo % 100) / 10;
		int	nUnits = m_nCombo % 10;

		GUITexture[]	aNumber = m_Combo.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
	/// <summary>
	/// Shows the level as two digits and the score as six, after clamping them to 99 and 999999;
	/// e.g. score 123456 at level 7 yields digits 1,2,3,4,5,6 and 0,7. Level slots are tested first
	/// because a Level_10 name also contains 10. The score checks run from the longest place name
	/// to the shortest for the same reason.
	/// </summary>
	void	SetTotalScore()
	{
		if (m_nTotalLevel > 99)		{ m_nTotalLevel = 99; }
		if (m_nTotalScore > 999999)	{ m_nTotalScore = 999999; }

		int	nTensL = m_nTotalLevel / 10;
		int	nUnitsL = m_nTotalLevel % 10;

		int	naHundredThousands = m_nTotalScore / 100000;
		int	naTenThousands = (m_nTotalScore % 100000) / 10000;
		int	nThousands = (m_nTotalScore % 10000) / 1000;
		int	nHundreds = (m_nTotalScore % 1000) / 100;
		int	nTens = (m_nTotalScore % 100) / 10;
		int	nUnits = m_nTotalScore % 10;

		GUITexture[]	aNumber = m_TotalScore.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("Level_10"))
			{
				tmpNumber.texture = m_texNumber[nTensL];
			}
			else if (tmpNumber.name.Contains("Level_1"))
			{
				tmpNumber.texture = m_texNumber[nUnitsL];
			}

			else if (tmpNumber.name.Contains("100000"))
			{
				tmpNumber.texture = m_texNumber[naHundredThousands];
			}
			else if (tmpNumber.name.Contains("10000"))
			{
				tmpNumber.texture = m_texNumber[naTenThousands];
			}
			else if (tmpNumber.name.Contains("1000"))
			{
				tmpNumber.texture = m_texNumber[nThousands];
			}
			else if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
	/// <summary>
	/// Same layout as SetTotalScore, fed from the high score and level set in Awake, so it must run
	/// after that comparison.
	/// </summary>
	void	SetHighScore()
	{
		if (m_nHighLevel > 99)	{ m_nHighLevel = 99; }
		if (m_nHighScore > 999999)	{ m_nHighScore = 999999; }

		int	nTensL = m_nHighLevel / 10;
		int	nUnitsL = m_nHighLevel % 10;

		int	naHundredThousands = m_nHighScore / 100000;
		int	naTenThousands = (m_nHighScore % 100000) / 10000;
		int	nThousands = (m_nHighScore % 10000) / 1000;
		int	nHundreds = (m_nHighScore % 1000) / 100;
		int	nTens = (m_nHighScore % 100) / 10;
		int	nUnits = m_nHighScore % 10;

		GUITexture[]	aNumber = m_HighScore.GetComponentsInChildren<GUITexture>(true);

		foreach (GUITexture tmpNumber in aNumber)
		{
			if (tmpNumber.name.Contains("Level_10"))
			{
				tmpNumber.texture = m_texNumber[nTensL];
			}
			else if (tmpNumber.name.Contains("Level_1"))
			{
				tmpNumber.texture = m_texNumber[nUnitsL];
			}
			else if (tmpNumber.name.Contains("100000"))
			{
				tmpNumber.texture = m_texNumber[naHundredThousands];
			}
			else if (tmpNumber.name.Contains("10000"))
			{
				tmpNumber.texture = m_texNumber[naTenThousands];
			}
			else if (tmpNumber.name.Contains("1000"))
			{
				tmpNumber.texture = m_texNumber[nThousands];
			}
			else if (tmpNumber.name.Contains("100"))
			{
				tmpNumber.texture = m_texNumber[nHundreds];
			}
			else if (tmpNumber.name.Contains("10"))
			{
				tmpNumber.texture = m_texNumber[nTens];
			}
			else if (tmpNumber.name.Contains("1"))
			{
				tmpNumber.texture = m_texNumber[nUnits];
			}
		}
	}
}
