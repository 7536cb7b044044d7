/*
 * Runs the level result panel. It fades its children in or out by message, shows counts as digit
 * textures, forwards NextLevel to the game manager and opens a quit popup. Each Set method splits
 * its number into decimal digits and gives each digit image in its group the texture from
 * m_texNumber for that digit, choosing the image by the place value in its name. Escape opens the
 * same popup as the quit button unless the game is paused.
 */
using UnityEngine;
using System.Collections;


class CCleraUIManager : MonoBehaviour
{
	/// <summary>
	/// Indexed by digit value, so it needs textures for 0 through 9.
	/// </summary>
	public	Texture2D[]	m_texNumber;
	public	GameObject	m_GameManager;
	public	GameObject	m_Level;
	public	GameObject	m_Perfect;
	public	GameObject	m_Good;
	public	GameObject	m_Bad;
	public	GameObject	m_Fail;
	public	GameObject	m_Combo;
	public	GameObject	m_Score;

	public	GameObject	m_PopUpUI;

	void	Awake()
	{
	}
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			if (CGameManager.m_eGameState != eGAME_STATE.PAUSE)
			{
				BT_Quit();
			}
		}
	}

	void FadeInUI()
	{
		Transform[] list = GetComponentsInChildren<Transform>();

		foreach (Transform item in list)
		{
			// Children without a FadeIn handler are skipped because no receiver is required.
			item.SendMessage("FadeIn", 1.5f, SendMessageOptions.DontRequireReceiver);
		}
	}

	void FadeOutUI()
	{
		Transform[] list = GetComponentsInChildren<Transform>();

		foreach (Transform item in list)
		{
			item.SendMessage("FadeOut", 0.5f, SendMessageOptions.DontRequireReceiver);
		}

		StartCoroutine("FadeOutEnd");
	}

	IEnumerator	FadeOutEnd()
	{
		// The wait matches the 0.5 s fade sent to the children, so they finish before the panel
		// and all its children are deactivated.
		yield return new WaitForSeconds(0.5f);

		gameObject.SetActiveRecursively(false);
	}

	void	SetLevel(int nLevel)
	{
		// Two digits only: level 57 puts 5 on the image whose name has "10" and 7 on the one with
		// "1"; levels of 100 or more would index past 9.
		int nHeight = nLevel / 10;
		int nWidth = nLevel % 10;

		GUITexture[] list = m_Level.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			// "10" is tested before "1" because a name with "10" also contains "1".
			if (item.name.Contains("10"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nWidth];
			}
		}
	}
	void	SetPerfect(int nPerfect)
	{
		// A count of 57 gives digits 0, 5 and 7; counts must stay below 1000 for the hundreds
		// index to stay within 0 to 9.
		int nHeight2	= nPerfect / 100;
		int nHeight		= nPerfect % 100 / 10;
		int nWidth		= nPerfect % 10;

		GUITexture[] list = m_Perfect.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			// The longest place name is tested first, since "100" also contains "10" and "1";
			// images whose name has no "1" are left alone.
			if (item.name.Contains("100"))
			{
				item.texture = m_texNumber[nHeight2];
			}
			else if (item.name.Contains("10"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nWidth];
			}
		}
	}

	void	SetGood(int nGood)
	{
		int nHeight2 = nGood / 100;
		int nHeight  = nGood % 100 / 10;
		int nWidth   = nGood % 10;

		GUITexture[] list = m_Good.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			if (item.name.Contains("100"))
			{
				item.texture = m_texNumber[nHeight2];
			}
			else if (item.name.Contains("10"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nWidth];
			}
		}
	}

	void	SetBad(int nBad)
	{
		int nHeight2 = nBad / 100;
		int nHeight  = nBad % 100 / 10;
		int nWidth   = nBad % 10;

		GUITexture[] list = m_Bad.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			if (item.name.Contains("100"))
			{
				item.texture = m_texNumber[nHeight2];
			}
			else if (item.name.Contains("10"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nWidth];
			}
		}
	}

	void	SetFail(int nFail)
	{
		int nHeight2 = nFail / 100;
		int nHeight  = nFail % 100 / 10;
		int nWidth   = nFail % 10;

		GUITexture[] list = m_Fail.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			if (item.name.Contains("100"))
			{
				item.texture = m_texNumber[nHeight2];
			}
			else if (item.name.Contains("10"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nWidth];
			}
		}
	}

	void	SetCombo(int nCombo)
	{
		int nHeight2 = nCombo / 100;
		int nHeight  = nCombo % 100 / 10;
		int nWidth   = nCombo % 10;

		GUITexture[] list = m_Combo.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			if (item.name.Contains("100"))
			{
				item.texture = m_texNumber[nHeight2];
			}
			else if (item.name.Contains("10"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nWidth];
			}
		}
	}

	void	SetScore(int nScore)
	{
		// Six places: 123456 gives 1, 2, 3, 4, 5 and 6 from the hundred-thousands down to the
		// ones, and the tests below go from the longest name so "100000" is not taken for "100".
		int nHeight3 = nScore / 100000;
		int nHeight2 = nScore % 100000 / 10000;
		int nHeight  = nScore % 10000 / 1000;
		int nDepth	 = nScore % 1000 / 100;
		int nWidth	 = nScore % 100 / 10;
		int nHeight4 = nScore % 10;
	
		GUITexture[] list = m_Score.GetComponentsInChildren<GUITexture>(true);
		foreach (GUITexture item in list)
		{
			if (item.name.Contains("100000"))
			{
				item.texture = m_texNumber[nHeight3];
			}
			else if (item.name.Contains("10000"))
			{
				item.texture = m_texNumber[nHeight2];
			}
			else if (item.name.Contains("1000"))
			{
				item.texture = m_texNumber[nHeight];
			}
			else if(item.name.Contains("100"))
			{
				item.texture = m_texNumber[nDepth];
			}
			else if(item.name.Contains("10"))
			{
				item.texture = m_texNumber[nWidth];
			}
			else if(item.name.Contains("1"))
			{
				item.texture = m_texNumber[nHeight4];
			}
		}
	}

	void	NextLevel()
	{
		GameObject  SoundManager = GameObject.Find("SoundManager");

		if (SoundManager != null)
		{
			SoundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01);
		}

		// The game manager handles this by message, so the method receiving it must carry that
		// exact name.
		m_GameManager.SendMessage("NextLevel");
	}

	void	BT_Quit()
	{
		// Does nothing while the popup is already shown or a loading process is running, so
		// repeated Escape presses or clicks open it only once.
		if (m_PopUpUI.active || (CLodingUIManager.m_LodingProcess != null)) return;

		GameObject  SoundManager = GameObject.Find("SoundManager");

		if (SoundManager != null)
		{
			SoundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01);
		}
		m_PopUpUI.SetActiveRecursively(true);
		// The text picks between the two language versions by CLodingUIManager.m_isEnglish.
		m_PopUpUI.GetComponentInChildren<GUIText>().text = CLodingUIManager.m_isEnglish ? Define.MESSAGE_ENG_04 : Define.MESSAGE_KOR_04;

		CUIBase[] list = m_PopUpUI.GetComponentsInChildren<CUIBase>();

		foreach (CUIBase item in list)
		{
			// Only the first child named BT_Accept gets "Result" as its message; the loop stops
			// there.
			if (item.name == "BT_Accept")
			{
				item.m_szMessage = "Result";
				break;
			}
		}
	}
}
