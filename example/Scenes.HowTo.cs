using UnityEngine;

static partial class Scenes
{
	static void HowToScene()
	{
		GameObject ui = Kit.MenuScene();

		GameObject[] backs = new GameObject[4], pages = new GameObject[4];
		Texture2D page = Kit.Tex("page"), pageNull = Kit.Tex("page_null");
		for (int i = 0; i < 4; ++i)
		{
			backs[i] = Kit.Ui("BackGround_" + i, ui, 400 + 800 * i, 240, 0, 800, 480, Kit.Tex("howto_" + i));
			pages[i] = Kit.Ui("Page_" + i, ui, 370 + 20 * i, 455, 2, 16, 16, i == 0 ? page : pageNull);
		}
		Kit.Button("BT_OK", ui, 720, 440, 3, 120, 50, ui, "AcceptButton");

		// Added last so that every CUIPosition has kept its base before Awake hides the fourth page.
		CHowToUIManager manager = ui.AddComponent<CHowToUIManager>();
		manager.m_BackGround = backs;
		manager.m_Page = pages;
		manager.m_texPage = page;
		manager.m_texPageNull = pageNull;
	}
}
