/*
 * Opens the ranking scene with records saved beforehand and reads each row's Rank, Level, Name and
 * Score texts. Server lists arrive either from a rank server on local ports, reached through the
 * game's own NetManager client, or from chunks posted directly to CMsgRouter. With no server
 * running, each server list reports failure. Marker reads the category cursor's x, which shows
 * which list is selected.
 */
using System.Collections;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>The ranking screen: local list, server lists through the rank server stand-in, failure, back to title.</summary>
public class RankingTests
{
	/// <summary>Starts the game, saves the records into the local list and opens the ranking screen from the title.</summary>
	static CRankingUIManager Open(string server, bool paced, params CSaveData[] saved)
	{
		Play.ToTitle(null, server, paced);
		// The records are saved before the scene opens, so the local list reads them.
		foreach (CSaveData data in saved) CXMLManager.SaveData(data);
		Play.Click("BT_Ranking");
		Play.UntilLoaded("RankingScene");
		return Play.Find<CRankingUIManager>("UISet");
	}

	static CSaveData Rec(string name, int level, int score, uint nation = 0, int rank = 0)
	{
		return new CSaveData { m_nPhoneID = 111, m_szName = name, m_bLevel = (byte)level, m_nScore = score, m_dwNationCode = nation, m_nRank = rank };
	}

	/// <summary>Rank|Level|Name|Score| of a row (or of the own-rank row).</summary>
	static string Row(GameObject row)
	{
		string s = string.Empty;
		foreach (string field in new[] { "Rank", "Level", "Name", "Score" })
		{
			// Texts are read in field order, and an empty text still adds its bar; a blank row
			// with rank 22 reads "22||||".
			foreach (GUIText t in row.GetComponentsInChildren<GUIText>()) if (t.name == field) s += t.text + "|";
		}
		return s;
	}

	static GUITexture Flag(CRankingUIManager rm, int i) { return rm.m_RankText[i].GetComponentInChildren<GUITexture>(); }

	static string PopUpText(CRankingUIManager rm) { return rm.m_PopUp.GetComponentInChildren<GUIText>().text; }

	static float Marker(CRankingUIManager rm) { return rm.m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x; }

	/// <summary>One list chunk and its completion message, as NetReceive posts them to the router.</summary>
	static void Arrive(string list, string complete, int total, params CSaveData[] entries)
	{
		CMsgData chunk = new CMsgData { Message = list };
		// The chunk carries its entries as one ArrayList; the completion message carries the total
		// as a ushort.
		chunk.Data.Add(new ArrayList(entries));
		CMsgRouter.MessageEnqueue(chunk);
		CMsgData done = new CMsgData { Message = complete };
		done.Data.Add((ushort)total);
		CMsgRouter.MessageEnqueue(done);
		// One frame lets the router deliver both messages.
		Play.Frames(1);
	}

	static CSaveData[] Ranks(int first, int last)
	{
		CSaveData[] list = new CSaveData[last - first + 1];
		// Rank r gets level 5, nation 8 and score 1000 - r, so Ranks(1, 3) holds R1 999, R2 998
		// and R3 997.
		for (int r = first; r <= last; ++r) list[r - first] = Rec("R" + r, 5, 1000 - r, 8, r);
		return list;
	}

	[Fact]
	public void LocalListPagesOnlyWhereThereIsDataAndEscapeGoesBack()
	{
		CSaveData[] saved = new CSaveData[21];
		// Player i has level i % 9 + 1 and score 1000 - 10i; P19 has level 2 and 810.
		for (int i = 0; i < 21; ++i) saved[i] = Rec("P" + i, i % 9 + 1, 1000 - 10 * i);
		CRankingUIManager rm = Open(null, false, saved);

		Assert.Equal("1|1|P0|1000|", Row(rm.m_RankText[0]));
		Assert.Equal("20|2|P19|810|", Row(rm.m_RankText[19]));
		Assert.False(Flag(rm, 0).enabled);

		Program.Drag(new Vector2(500, 240), new Vector2(300, 240), 10);	// a quick leftward swipe: next page
		Assert.Equal("21|3|P20|800|", Row(rm.m_RankText[0]));
		Assert.Equal("22||||", Row(rm.m_RankText[1]));
		Play.Click("BT_Next");	// page 3 would start with a blank record: refused
		Assert.Equal("21|3|P20|800|", Row(rm.m_RankText[0]));
		Play.Click("BT_Prev");
		Assert.Equal("1|1|P0|1000|", Row(rm.m_RankText[0]));

		Assert.Contains("activity: DisableAds", Play.Output(() => Play.Press("Escape")));
		Play.UntilLoaded("TitleScene");
	}

	[Fact]
	public void ServerListsShowRanksFlagsAndTheOwnRank()
	{
		using RankServer.Server server = new RankServer.Server(8000, 8001, 8002);
		server.Start();
		Play.ToTitle(null, "localhost", paced: true);

		// 24 other players from the US and Japan, sent through the game's own client.
		Assert.True(NetManager._ServerConnect());
		// Waits up to 2 s, 100 steps of 20 ms, for the connection's first key.
		for (int i = 0; i < 100 && NetManager.m_bFirstKey == 0; ++i) Thread.Sleep(20);
		NetManager._ConnectReq(1, "others");
		// Scores run from 900 down by 10; even players are US with nation 18, odd players are JP
		// with nation 41.
		for (int i = 0; i < 24; ++i) NetManager._GameRecordReq(1, "O" + i, (uint)(900 - 10 * i), 7, i % 2 == 0 ? "US" : "JP", i % 2 == 0 ? 18u : 41u);
		for (int i = 0; i < 100 && server.Records.Count < 24; ++i) Thread.Sleep(20);
		NetManager._ServerDisconnect();

		// ME's 500 is below all 24 sent scores, so its world rank is 25.
		CRankingUIManager rm = Open("localhost", true, Rec("ME", 3, 500));
		Play.Click("BT_Global");
		Assert.Equal("Connect Server...", PopUpText(rm));
		// Waits up to 400 frames for the connecting popup to close.
		for (int i = 0; i < 400 && rm.m_PopUp.active; ++i) Play.Frames(1);

		Assert.Equal(25, server.Records.Count);	// the best local record was sent
		// The cursor sits at 320 for global, 240 for country, 160 for daily and 80 for local.
		Assert.Equal(320f, Marker(rm));
		Assert.Equal("1|7|O0|900|", Row(rm.m_RankText[0]));
		Assert.Same(rm.m_texNation[18], Flag(rm, 0).texture);
		Assert.True(Flag(rm, 0).enabled);
		Assert.True(rm.m_MyRankText.active);
		Assert.Equal("25|3|ME|500|", Row(rm.m_MyRankText));	// world rank, not country rank
		Play.Click("BT_Next");
		// The second page starts at rank 21, so its fifth row is rank 25.
		Assert.Equal("25|3|ME|500|", Row(rm.m_RankText[4]));
		Assert.Same(rm.m_texNation[8], Flag(rm, 4).texture);

		Play.Click("BT_Country");
		for (int i = 0; i < 400 && rm.m_PopUp.active; ++i) Play.Frames(1);
		Assert.Equal(240f, Marker(rm));
		Assert.Equal("1|3|ME|500|", Row(rm.m_RankText[0]));
		// The country list holds only ME.
		Assert.Equal("2||||", Row(rm.m_RankText[1]));
		Assert.Equal("1|3|ME|500|", Row(rm.m_MyRankText));

		// Chosen again: shown from memory at once, without the wait.
		Play.Click("BT_Local");
		Assert.False(rm.m_MyRankText.active);
		Play.Click("BT_Global");
		Assert.False(rm.m_PopUp.active);
		Assert.Equal("1|7|O0|900|", Row(rm.m_RankText[0]));
		Assert.Equal("25|3|ME|500|", Row(rm.m_MyRankText));
	}

	[Fact]
	public void WithoutServerEachListFailsAndTheLocalListStays()
	{
		CRankingUIManager rm = Open("localhost", false, Rec("ME", 3, 500));
		foreach (string button in new[] { "BT_Daily", "BT_Country", "BT_Global" })
		{
			Play.Click(button);
			Assert.Equal("Server connection failed", PopUpText(rm));
			Play.Seconds(1f);
			Assert.False(rm.m_PopUp.active);
			Assert.Equal(80f, Marker(rm));
			Assert.Equal("1|3|ME|500|", Row(rm.m_RankText[0]));
		}
		Assert.Contains("activity: DisableAds", Play.Output(() => Play.Click("BT_OK")));
		Play.UntilLoaded("TitleScene");
	}

	[Fact]
	public void ListChunksAppendRestartAtRankOneAndCompleteAtTheTotal()
	{
		CRankingUIManager rm = Open(null, false);
		// The private completion flag shows whether the daily list has reached its total.
		FieldInfo complete = typeof(CRankingUIManager).GetField("m_isComplateRankDaily", BindingFlags.Instance | BindingFlags.NonPublic);

		Arrive("RankList_Daily", "ComplateRankDaily", 25, Ranks(1, 20));
		// 20 of the 25 announced entries have arrived, so the list is not complete.
		Assert.False((bool)complete.GetValue(rm));
		Arrive("RankList_Daily", "ComplateRankDaily", 25, Ranks(21, 25));
		Assert.True((bool)complete.GetValue(rm));

		Play.Click("BT_Daily");	// complete: shown from memory
		Assert.Equal(160f, Marker(rm));
		Assert.Equal("1|5|R1|999|", Row(rm.m_RankText[0]));
		Play.Click("BT_Next");
		Assert.Equal("25|5|R25|975|", Row(rm.m_RankText[4]));
		Assert.Equal("26||||", Row(rm.m_RankText[5]));

		// A chunk that starts again at rank 1 replaces the stored list instead of adding to it.
		Arrive("RankList_Daily", "ComplateRankDaily", 3, Ranks(1, 3));	// a new list replaces the old one
		Play.Click("BT_Local");
		Play.Click("BT_Daily");
		Assert.Equal("3|5|R3|997|", Row(rm.m_RankText[2]));
		Assert.Equal("4||||", Row(rm.m_RankText[3]));
		Play.Click("BT_Next");
		// With only three entries there is no second page, so Next leaves the first page shown.
		Assert.Equal("1|5|R1|999|", Row(rm.m_RankText[0]));
	}

	[Fact]
	public void FlagsAreCutFromTheAtlasAndUnknownNationsGetNone()
	{
		CRankingUIManager rm = Open(null, false);
		Texture2D atlas = rm.m_texTotalNation;
		Color[] px = new Color[atlas.width * atlas.height];
		for (int y = 0; y < atlas.height; ++y)
		{
			// Every pixel stores its own coordinates in red and green, so a cut flag's corner
			// shows where in the atlas it was taken from.
			for (int x = 0; x < atlas.width; ++x) px[y * atlas.width + x] = new Color(x, y, 0f);
		}
		atlas.SetPixels(px);
		rm.SendMessage("CreateNationTexture");

		// Flag 13: row 1 from the top, column 3: x = 3*21 + 4*2, y = 96 - 2*16 (GetPixels counts y from the bottom).
		Color corner = rm.m_texNation[13].GetPixels(0, 0, 1, 1)[0];
		Assert.Equal(71f, corner.r);
		Assert.Equal(64f, corner.g);
		// Flag 0's corner is at y = 80, on the top row of the atlas.
		Assert.Equal(80f, rm.m_texNation[0].GetPixels(0, 0, 1, 1)[0].g);

		// Nation 13 has a flag; nations 55 and uint.MaxValue get none, and their flag images stay
		// disabled.
		Arrive("RankList_World", "ComplateRankWorld", 3, Rec("A", 1, 30, 13, 1), Rec("B", 1, 20, 55, 2), Rec("C", 1, 10, uint.MaxValue, 3));
		Play.Click("BT_Global");
		Assert.True(Flag(rm, 0).enabled);
		Assert.Same(rm.m_texNation[13], Flag(rm, 0).texture);
		Assert.False(Flag(rm, 1).enabled);
		Assert.False(Flag(rm, 2).enabled);
	}
}
