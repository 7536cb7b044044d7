using UnityEngine;

/// <summary>ResultScene (SCENES.md section 4): counts, combo, total and high score digits, the name popup, the failure message, the blind.</summary>
static partial class Scenes
{
	static void ResultScene()
	{
		GameObject ui = Kit.MenuScene();
		CResultUIManager rm = ui.AddComponent<CResultUIManager>();
		rm.m_Skin = new GUISkin();
		rm.m_Skin.name = "result_skin";
		rm.m_texNumber = Kit.Textures("num_", 10);

		Kit.Ui("BackGround", ui, 400, 240, 0, 800, 480, Kit.Tex("result_bg"));
		string[] counts = { "Perfect", "Good", "Bad", "Fail", "Combo" };
		GameObject[] rows = new GameObject[counts.Length];
		for (int i = 0; i < counts.Length; ++i)
		{
			Kit.Ui("Label_" + counts[i], ui, 300, 60 + 40 * i, 1, 160, 30, Kit.Tex("label_" + counts[i]));
			rows[i] = Digits(Kit.Obj(counts[i], ui), counts[i], rm.m_texNumber[0], 480, 60 + 40 * i, "100", "10", "1");
		}
		rm.m_Perfect = rows[0]; rm.m_Good = rows[1]; rm.m_Bad = rows[2]; rm.m_Fail = rows[3]; rm.m_Combo = rows[4];

		Kit.Ui("Label_TotalScore", ui, 200, 280, 1, 160, 30, Kit.Tex("label_TotalScore"));
		rm.m_TotalScore = Score("TotalScore", ui, rm.m_texNumber[0], 280);
		Kit.Ui("Label_HighScore", ui, 200, 330, 1, 160, 30, Kit.Tex("label_HighScore"));
		rm.m_HighScore = Score("HighScore", ui, rm.m_texNumber[0], 330);
		rm.m_NewRecord = Kit.Ui("NewRecord", ui, 660, 280, 2, 100, 40, Kit.Tex("new_record"));
		Kit.Button("BT_OK", ui, 700, 430, 2, 120, 50, ui, "AcceptButton");

		rm.m_PopUp = Kit.Ui("PopUp", ui, 400, 240, 10, 440, 240, Kit.Tex("popup_bg"));
		Kit.Text("Text", rm.m_PopUp);
		Kit.Button("BT_Save", rm.m_PopUp, 320, 320, 11, 120, 50, ui, "SaveRanking");
		Kit.Button("BT_NoSave", rm.m_PopUp, 480, 320, 11, 120, 50, ui, "NoSave");
		Kit.Hidden(rm.m_PopUp);

		rm.m_PopUp2 = Kit.Ui("PopUp2", ui, 400, 240, 12, 400, 120, Kit.Tex("popup2_bg"));
		Kit.Text("Text", rm.m_PopUp2);
		Kit.Hidden(rm.m_PopUp2);

		// Over every button while the record is being sent; its CUIBase swallows the hits and sends nothing.
		rm.m_Blind = Kit.Button("Blind", ui, 400, 240, 20, 800, 480, null, "").gameObject;
		Kit.Hidden(rm.m_Blind);
	}

	/// <summary>Adds to a container (no texture) digit textures named PREFIX_place, left to right from x.</summary>
	static GameObject Digits(GameObject row, string prefix, Texture2D zero, float x, float y, params string[] places)
	{
		for (int i = 0; i < places.Length; ++i) Kit.Ui(prefix + "_" + places[i], row, x + 22 * i, y, 1, 20, 30, zero);
		return row;
	}

	/// <summary>Level_10, Level_1 and Score_100000 … Score_1 under one container.</summary>
	static GameObject Score(string name, GameObject parent, Texture2D zero, float y)
	{
		GameObject row = Digits(Kit.Obj(name, parent), "Level", zero, 320, y, "10", "1");
		return Digits(row, "Score", zero, 420, y, "100000", "10000", "1000", "100", "10", "1");
	}
}
