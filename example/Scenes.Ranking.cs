/*
 * Builds the ranking scene on the shared menu setup: background, twenty rank rows under RankList,
 * the player's own row and highlight, ad banner and category marker, seven buttons all sending to
 * UISet, a hidden popup, and CRankingUIManager wired to them last.
 */
using UnityEngine;

static partial class Scenes
{
	static void RankingScene()
	{
		GameObject ui = Kit.MenuScene();

		Kit.Ui("BackGround", ui, 400, 240, 0, 800, 480, Kit.Tex("ranking_bg"));
		GameObject list = Kit.Obj("RankList", ui);
		GameObject[] rows = new GameObject[20];
		// Rows run down from y 90 in steps of 16, so Row_19 sits at 394; the "00" format keeps
		// every name two digits.
		for (int i = 0; i < 20; ++i) rows[i] = RankRow("Row_" + i.ToString("00"), list, 90 + 16 * i, true);
		GameObject myText = Kit.Hidden(RankRow("MyRankText", ui, 415, false));
		GameObject myImage = Kit.Hidden(Kit.Ui("MyRankImage", ui, 400, 415, 4, 760, 18, Kit.Tex("my_rank")));
		GameObject noAd = Kit.Hidden(Kit.Ui("NoAdUI", ui, 400, 455, 3, 320, 50, Kit.Tex("ad_banner")));
		// Same centre as BT_Local, at depth 1 under the buttons at 2.
		GameObject select = Kit.Ui("CategorySelect", ui, 80, 50, 1, 80, 44, Kit.Tex("category_select"));

		Kit.Button("BT_Local", ui, 80, 50, 2, 76, 40, ui, "Category_Local");
		Kit.Button("BT_Daily", ui, 160, 50, 2, 76, 40, ui, "Category_Daliy");
		Kit.Button("BT_Country", ui, 240, 50, 2, 76, 40, ui, "Category_Country");
		Kit.Button("BT_Global", ui, 320, 50, 2, 76, 40, ui, "Category_Global");
		Kit.Button("BT_Prev", ui, 30, 240, 2, 50, 80, ui, "PrevPage");
		Kit.Button("BT_Next", ui, 770, 240, 2, 50, 80, ui, "NextPage");
		Kit.Button("BT_OK", ui, 720, 50, 2, 120, 50, ui, "AcceptButton");

		GameObject popup = Kit.Ui("PopUp", ui, 400, 240, 15, 400, 150, Kit.Tex("popup_bg"));
		Kit.Text("Text", popup);
		Kit.Hidden(popup);

		CRankingUIManager rm = ui.AddComponent<CRankingUIManager>();
		rm.m_RankText = rows;
		rm.m_NoAdUI = noAd;
		rm.m_CategorySelect = select;
		rm.m_MyRankText = myText;
		rm.m_MyRankImage = myImage;
		rm.m_PopUp = popup;
		rm.m_texTotalNation = new Texture2D(232, 96);
		rm.m_texTotalNation.name = "flags";
	}

	/// <summary>A ranking row at layout height y: Rank, Level, Name and Score texts, and a flag when asked.</summary>
	static GameObject RankRow(string name, GameObject parent, float y, bool flag)
	{
		GameObject row = Kit.Obj(name, parent);
		string[] fields = { "Rank", "Level", "Name", "Score" };
		float[] xs = { 60, 130, 300, 520 };
		// Kit.Text does not place labels, so each goes to x/800, 1 - y/480 at depth 5: Score at x
		// 520 lands at 0.65.
		for (int i = 0; i < 4; ++i) Kit.Text(fields[i], row).transform.position = new Vector3(xs[i] / 800f, 1f - y / 480f, 5f);
		// Only list rows ask for a flag; MyRankText gets none.
		if (flag) Kit.Ui("Nation", row, 200, y, 5, 21, 14);
		return row;
	}
}
