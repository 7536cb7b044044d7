/*
 * Registers the six scene builders by name with EngineHost and holds the loading and title
 * builders. LodingScene sets up the first scene: NetManager, a sound manager with a looping BGM
 * source and an eight-source pool, the loading UI, a message router and a camera. TitleScene
 * builds on Kit.MenuScene, adding faders to its title UI and a hidden quit popup.
 */
using UnityEngine;

/// <summary>The host's scene builders: each builds in code the objects its scene holds (../shared/SCENES.md).</summary>
static partial class Scenes
{
	public static void Register()
	{
		// The string is the key a load goes by; Program loads LodingScene first.
		EngineHost.RegisterScene("LodingScene", LodingScene);
		EngineHost.RegisterScene("TitleScene", TitleScene);
		EngineHost.RegisterScene("HowToScene", HowToScene);
		EngineHost.RegisterScene("RankingScene", RankingScene);
		EngineHost.RegisterScene("ResultScene", ResultScene);
		EngineHost.RegisterScene("GameScene", GameScene);
	}

	static void LodingScene()
	{
		Kit.Obj("NetManager").AddComponent<NetManager>();

		GameObject sound = Kit.Obj("SoundManager");
		GameObject bgm = Kit.Obj("BGM", sound);
		bgm.AddComponent<AudioSource>().loop = true;
		GameObject pool = Kit.Obj("Sound", sound);
		// Eight sources, Sound_0 to Sound_7, under "Sound", which the manager gets as m_Sound.
		for (int i = 0; i < 8; ++i) Kit.Obj("Sound_" + i, pool).AddComponent<AudioSource>();
		CSoundManager sm = sound.AddComponent<CSoundManager>();
		sm.m_BGM = bgm;
		sm.m_Sound = pool;
		// Background tracks last 60 s; effects default to 1 s, except UI_Click_01 at 0.2 and
		// E_Shot and E_Swing_01 at 0.5.
		sm.m_vecBGM = new AudioClip[] { Kit.Clip("E_ENDING_8_PUCK", 60f), Kit.Clip("E_PUCK_TOUCH", 60f), Kit.Clip("E_the_frog_prince", 60f) };
		sm.m_vecSound = new AudioClip[] {
			Kit.Clip("C_GetReady_01"), Kit.Clip("C_Whistle"), Kit.Clip("C_TimeOver"), Kit.Clip("UI_Click_01", 0.2f),
			Kit.Clip("E_Shot", 0.5f), Kit.Clip("E_Swing_01", 0.5f), Kit.Clip("C_GameOver"), Kit.Clip("C_BadGoal_01_New"),
			Kit.Clip("C_GoodGoal_01_MG"), Kit.Clip("C_PerfectGoal_01_New"), Kit.Clip("C_ComboX2_MG"), Kit.Clip("C_ComboX3_MG"),
			Kit.Clip("C_ComboX4_MG"), Kit.Clip("C_ComboX5_MG"), Kit.Clip("C_GAME_ON_01"), Kit.Clip("C_TimeLeft") };

		GameObject loding = Kit.Obj("LodingUI");
		GameObject bg = Kit.Obj("LodingBG", loding);
		bg.AddComponent<GUITexture>().texture = Kit.Tex("loding_bg");
		// Placed directly, without CUIPosition or CUIScale, in normalized screen coordinates: both
		// centred, the image at depth 100 over the background's 99.
		bg.transform.position = new Vector3(0.5f, 0.5f, 99f);
		GameObject image = Kit.Obj("LodingImage", loding);
		image.AddComponent<GUITexture>().texture = Kit.Tex("loding_0");
		image.transform.position = new Vector3(0.5f, 0.5f, 100f);
		// 0.1 of 800 and 0.1667 of 480 give about 80 by 80 layout units.
		image.transform.localScale = new Vector3(0.1f, 0.1667f, 1f);
		CLodingUIManager lm = loding.AddComponent<CLodingUIManager>();
		lm.m_LodingBG = bg;
		lm.m_LodingImage = image;
		// The image starts on its own loding_0 texture, a separate object from the first of these
		// eight (loding_0 to loding_7).
		lm.m_texLoding = Kit.Textures("loding_", 8);

		Kit.Obj("MsgRouter").AddComponent<CMsgRouter>();
		// No Kit.MenuScene here: the camera is named "Camera", not "Main Camera", and no
		// InputManager is made.
		Kit.Obj("Camera").AddComponent<Camera>();
	}

	static void TitleScene()
	{
		GameObject ui = Kit.MenuScene();
		GameObject title = Kit.Obj("TitleUI", ui);

		Kit.Ui("BackGround", title, 400, 240, 0, 800, 480, Kit.Tex("title_bg")).AddComponent<CUIColor>();
		Kit.Ui("Logo", title, 400, 120, 1, 400, 150, Kit.Tex("title_logo")).AddComponent<CUIColor>();
		Kit.Button("BT_Start", title, 400, 290, 2, 200, 50, title, "StartButton").gameObject.AddComponent<CUIColor>();
		Kit.Button("BT_Ranking", title, 400, 350, 2, 200, 50, title, "RankingButton").gameObject.AddComponent<CUIColor>();
		Kit.Button("BT_HowTo", title, 400, 410, 2, 200, 50, title, "HowToButton").gameObject.AddComponent<CUIColor>();
		Kit.Button("BT_Exit", title, 750, 40, 2, 80, 50, title, "ExitButton").gameObject.AddComponent<CUIColor>();

		GameObject popup = Kit.Ui("PopUp", ui, 400, 240, 10, 400, 200, Kit.Tex("popup_bg"));
		Kit.Text("Text", popup);
		// Both popup buttons send to TitleUI, not to the popup.
		Kit.Button("BT_Yes", popup, 330, 290, 11, 100, 50, title, "AppQuit");
		Kit.Button("BT_No", popup, 470, 290, 11, 100, 50, title, "NoExit");
		Kit.Hidden(popup);

		// Added last so that the CUIColors below it have had their Awake when its Awake fades them in.
		title.AddComponent<CTitleUIManager>().m_PopUp = popup;
	}
}
