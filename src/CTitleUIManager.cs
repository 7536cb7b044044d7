/*
 * Runs the title screen. On load it fades in its UI, starts the main music and fills in the exit
 * popup's text. Each menu button then hands a scene load to CLodingUIManager. Escape opens the
 * exit popup, which NoExit closes again.
 */
using System;
using UnityEngine;

class CTitleUIManager : MonoBehaviour
{
	public GameObject	m_PopUp;

	void Awake()
	{
		CUIColor[]	aColor = GetComponentsInChildren<CUIColor>(true);

		foreach (CUIColor tmpColor in aColor)
		{
			// Every colored child except the one named BackGround fades in over one second; the
			// background is left as it is.
			if (tmpColor.name != "BackGround")
			{
				tmpColor.FadeIn(1.0f);
			}
		}


		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlayBGM(Define.BGM_MAIN);
		}

		GUIText[]	aPopUpText = m_PopUp.GetComponentsInChildren<GUIText>(true);
		foreach (GUIText tmpText in aPopUpText)
		{
			if (tmpText.name == "Text")
			{
				tmpText.text = CLodingUIManager.m_isEnglish ?
											Define.MESSAGE_ENG_01 : Define.MESSAGE_KOR_01;
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{

	}
	
	/// <summary>
	/// Outside the editor it looks up Unity's current activity through JNI and finds a class whose
	/// name is the package name. It calls that class's getActivityCacheDir method only when the
	/// activity is an instance of it.
	/// </summary>
	string	getCacheDir()
	{
		if (Application.isEditor == true)	{ return string.Empty; }

		AndroidJNI.AttachCurrentThread();

		IntPtr cls_UnityPlayer = AndroidJNI.FindClass("com/unity3d/player/UnityPlayer");
		IntPtr fld_currentActivity = AndroidJNI.GetStaticFieldID(cls_UnityPlayer, "currentActivity", "Landroid/app/Activity;");
		IntPtr obj_currentActivity = AndroidJNI.GetStaticObjectField(cls_UnityPlayer, fld_currentActivity);

		string	szPackageName = CADMobManager.GetPackageName();

		IntPtr clsContext = AndroidJNI.FindClass(szPackageName);


		IntPtr getadat = AndroidJNI.GetMethodID(clsContext, "getActivityCacheDir", "()Ljava/lang/String;");
		if (AndroidJNI.IsInstanceOf(obj_currentActivity, clsContext))
		{
			AndroidJNI.CallObjectMethod(obj_currentActivity, getadat, new jvalue[1]);
		}

		return string.Empty;
	}
	
	void AppQuit()
	{
		if (Application.isEditor == true)
		{
			Application.Quit();
		}
		else
		{
			Application.Quit();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			ExitButton();
		}
	}
	
	/// <summary>
	/// Each menu button plays the click sound, then passes an async scene load to CLodingUIManager.
	/// </summary>
	void	StartButton()
	{
		GameObject	sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("GameScene"));
	}

	void	RankingButton()
	{
		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("RankingScene"));
	}

	void	HowToButton()
	{
		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("HowToScene"));
	}

	void	ExitButton()
	{
		// Ignored while the popup is already open or a scene is loading, so a repeated Escape
		// during a transition does nothing.
		if (m_PopUp.active == true || CLodingUIManager.m_LodingProcess != null)	{ return; }


		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		m_PopUp.SetActiveRecursively(true);
	}

	void	NoExit()
	{
		GameObject sm = GameObject.Find("SoundManager");

		if (sm != null)
		{
			sm.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);
		}

		m_PopUp.SetActiveRecursively(false);
	}
}
