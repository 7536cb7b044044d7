/*
 * Drives the result screen, its save and no-save paths, the local save list and the packet and
 * receive code through the game's static managers. It then checks what the screen shows, what the
 * test rank server receives and what the save data holds. The totals are static fields, so
 * OpenResult must set them before ResultScene loads. NetProbe subclasses NetManager only to reach
 * its receive buffer and read counter, so bytes can be fed in chosen pieces without a socket.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;
using ZenveTec;

/// <summary>Reaches NetManager's receive buffer: bytes arrive as from the socket, then ReceiveProcess runs.</summary>
class NetProbe : NetManager
{
	/// <summary>
	/// Appends count bytes from data[from] after the m_dwRead bytes already held, advances the
	/// counter, then lets ReceiveProcess consume every complete packet; the receive test expects
	/// m_dwRead back at 0 once all bytes are used.
	/// </summary>
	public static void Arrive(byte[] data, int from, int count)
	{
		Buffer.BlockCopy(data, from, m_baRecvBuf, (int)m_dwRead, count);
		m_dwRead += (uint)count;
		ReceiveProcess();
	}
}

public class ResultTests
{
	/// <summary>The result screen opened from the title with these totals, as CGameManager.Result does.</summary>
	static CResultUIManager OpenResult(int perfect, int good, int bad, int fail, int combo, int score, int level)
	{
		// The result screen reads these static totals when it loads, so they must be set before
		// the load starts.
		CResultUIManager.m_nPerfect = perfect; CResultUIManager.m_nGood = good; CResultUIManager.m_nBad = bad;
		CResultUIManager.m_nFail = fail; CResultUIManager.m_nCombo = combo;
		CResultUIManager.m_nTotalScore = score; CResultUIManager.m_nTotalLevel = level;
		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("ResultScene"));
		Play.UntilLoaded("ResultScene");
		return Play.Find<CResultUIManager>("UISet");
	}

	/// <summary>The digits a row shows, in child order (textures are num_0 … num_9).</summary>
	static string Shown(GameObject row)
	{
		// Inactive children are included (true), and Substring(4) strips the "num_" prefix, so
		// children num_0, num_4, num_5 give "045".
		return string.Concat(row.GetComponentsInChildren<GUITexture>(true).Select(t => t.texture.name.Substring(4)));
	}

	static RankServer.Server StartServer()
	{
		RankServer.Server server = new RankServer.Server(8000, 8001, 8002);
		server.Start();
		return server;
	}

	/// <summary>
	/// Counts save-list entries with this exact score, to check a score was written once or not at
	/// all.
	/// </summary>
	static int Kept(int score) { return CXMLManager.GetSaveDataList().Cast<CSaveData>().Count(d => d.m_nScore == score); }

	static CSaveData Record(string name, int score, int level = 1)
	{
		CSaveData data = new CSaveData();
		// The level is stored as a byte, so level must fit in 0 to 255.
		data.m_szName = name; data.m_nScore = score; data.m_bLevel = (byte)level;
		return data;
	}

	[Fact]
	public void Result_ShowsDigitsHighScoreAndBadgeOnlyAboveTheStoredBest()
	{
		Play.ToTitle();
		CXMLManager.SaveData(Record("Best", 5000, 3));

		// Counts show as three zero-padded digits with 1000 capped at 999. The total row is a
		// two-digit level then a six-digit score, so 7 and 5000 give "07005000". A score equal to
		// the stored best is no new record, so the high score row keeps the stored level 3.
		CResultUIManager rm = OpenResult(123, 45, 6, 1000, 89, 5000, 7);
		Assert.Equal("123", Shown(rm.m_Perfect));
		Assert.Equal("045", Shown(rm.m_Good));
		Assert.Equal("006", Shown(rm.m_Bad));
		Assert.Equal("999", Shown(rm.m_Fail));
		Assert.Equal("089", Shown(rm.m_Combo));
		Assert.Equal("07005000", Shown(rm.m_TotalScore));
		Assert.Equal("03005000", Shown(rm.m_HighScore));
		Assert.False(rm.m_NewRecord.active);

		// 123456 beats the stored 5000, so the high score row takes level 12 with this score and
		// the badge turns on.
		rm = OpenResult(0, 0, 0, 0, 0, 123456, 12);
		Assert.Equal("12123456", Shown(rm.m_HighScore));
		Assert.True(rm.m_NewRecord.active);
		Assert.Contains("texture NewRecord: new_record", Play.Screen());

		// OK opens the register question rather than leaving the scene.
		Play.Click("BT_OK");
		Assert.Contains("text Text: Do you want to register your score?", Play.Screen());
		Assert.Equal("ResultScene", EngineHost.SceneName);
	}

	[Fact]
	public void Save_WithServer_KeepsTheRecordLocallyAndOnTheServerThenOpensTheTitle()
	{
		using (RankServer.Server server = StartServer())
		{
			string data = Play.ToTitle(null, "localhost", paced: true);
			CXMLManager.SaveData(Record("AnnLee1234", 100));
			OpenResult(10, 5, 2, 1, 4, 4321, 3);
			Play.Press("Escape");
			// Twelve backspaces empty the name field before typing; the server and save both get
			// "ABCDEFGHIJKL", so the space is dropped and input stops at twelve characters.
			EngineHost.Type(new string('\b', 12) + "A B");
			Play.Frames(1);
			EngineHost.Type("CDEFGHIJKLMNOP");
			Play.Frames(1);
			Play.Click("BT_Save");
			// Blind covers the screen while the save is sent, and Escape during that opens no
			// PopUp.
			Assert.True(GameObject.Find("Blind").active);
			Play.Press("Escape");
			Assert.Null(GameObject.Find("PopUp"));
			for (int i = 0; i < 250 && EngineHost.SceneName != "TitleScene"; ++i) Play.Frames(1);
			Assert.Equal("TitleScene", EngineHost.SceneName);
			Assert.Equal(0, EngineHost.ErrorCount);
			// Records arrive on the server's own thread, so this polls for up to about one second
			// (50 × 20 ms).
			for (int i = 0; i < 50 && server.Records.Count == 0; ++i) Thread.Sleep(20);
			// The server closing the connection ends it on this side too.
			server.Dispose();
			for (int i = 0; i < 50 && NetManager.m_isConnect; ++i) Thread.Sleep(20);
			Assert.False(NetManager.m_isConnect);

			RankServer.Record online = Assert.Single(server.Records);
			Assert.Equal("ABCDEFGHIJKL", online.Name);
			Assert.Equal(4321u, online.Score);
			Assert.Equal(3u, online.Level);
			Assert.Equal((uint)Define.NATION_CODE_KR, online.Nation);

			// Reloading from disk proves the record was written; at 4321 it sorts ahead of the
			// stored 100.
			CXMLManager.LoadData();
			CSaveData best = CXMLManager.GetSaveData(0);
			Assert.Equal("ABCDEFGHIJKL", best.m_szName);
			Assert.Equal(4321, best.m_nScore);
			Assert.Equal("ABCDEFGHIJKL", CXMLManager.GetPlayerName());
			Assert.Equal(4321, CXMLManager.GetLastUseData().m_nScore);
		}
	}

	[Fact]
	public void Save_NoServer_ShowsTheFailureForTwoSecondsAndWritesOneLocalRecord()
	{
		Play.ToTitle(null, "localhost");
		OpenResult(1, 1, 1, 1, 1, 777, 2);
		// Two rounds show that a failed save leaves the screen ready for another try.
		for (int attempt = 0; attempt < 2; ++attempt)
		{
			Play.Press("Escape");
			Play.Click("BT_Save");
			Play.Frames(1);
			Assert.Contains("text Text: Server connection failed", Play.Screen());
			// The Unity object converts to false when Find returns nothing, so Blind is absent
			// after a failure.
			Assert.False(GameObject.Find("Blind"));
			// The failure popup is still up at 1.9 s and gone by 2.1 s.
			Play.Seconds(1.9f);
			Assert.NotNull(GameObject.Find("PopUp2"));
			Play.Seconds(0.2f);
			Assert.Null(GameObject.Find("PopUp2"));
			Assert.Equal("ResultScene", EngineHost.SceneName);
		}

		// A server that takes the connection but never confirms the login: the failure shows after 15 s of polls.
		TcpListener silent = new TcpListener(Dns.GetHostEntry("localhost").AddressList[0], 8000);
		silent.Start();
		try
		{
			Play.Press("Escape");
			Play.Click("BT_Save");
			// 17 s runs past the 15 s of login polls, so the failure must be on screen.
			Play.Seconds(17f);
			Assert.Contains("text Text: Server connection failed", Play.Screen());
		}
		finally { silent.Stop(); NetManager._ServerDisconnect(); }
		// Three failed attempts still write the record locally only once: the 20 records a fresh
		// save holds plus this one make 21.
		Assert.Equal(1, Kept(777));
		Assert.Equal(21, CXMLManager.GetSaveDataList().Count);
	}

	[Fact]
	public void NoSave_OpensTheTitleWithoutARecordAndTurnsAdsOff()
	{
		Play.ToTitle();
		OpenResult(1, 1, 1, 1, 1, 555, 2);
		Play.Press("Escape");
		// Output captures what the click prints, where the ad request appears.
		string output = Play.Output(() => Play.Click("BT_NoSave"));
		Assert.Contains("activity: DisableAds", output);
		Play.UntilLoaded("TitleScene");
		Assert.Equal(0, Kept(555));
		Assert.Equal(0, CXMLManager.GetLastUseData().m_nScore);
	}

	[Fact]
	public void SaveData_PlacesByScoreAndKeepsAtMostOneHundred()
	{
		// A fresh start holds 20 default records with empty names and score 0.
		Play.Start();
		CXMLManager.SaveData(Record("b", 50));
		CXMLManager.SaveData(Record("a", 100));
		CXMLManager.SaveData(Record("c", 70));
		CXMLManager.SaveData(Record("z", 0));
		var list = CXMLManager.GetSaveDataList().Cast<CSaveData>().ToList();
		// Records are kept by descending score and a new one goes after equal scores, so "z" lands
		// last at index 23 of 24.
		Assert.Equal(new[] { "a", "c", "b", "" }, list.Take(4).Select(d => d.m_szName));
		Assert.Equal("z", list[23].m_szName);
		Assert.Equal(24, list.Count);

		for (int n = 0; n < 75; ++n) CXMLManager.SaveData(Record("f" + n, 0));
		Assert.Equal(99, CXMLManager.GetSaveDataList().Count);
		CXMLManager.SaveData(Record("d", 60));
		Assert.Equal(100, CXMLManager.GetSaveDataList().Count);
		// "e" makes 101 entries and the last zero-score record, "f74", is dropped; "y" at 0 would
		// sort last and is dropped too, leaving "f73" at index 99.
		CXMLManager.SaveData(Record("e", 80));
		CXMLManager.SaveData(Record("y", 0));
		list = CXMLManager.GetSaveDataList().Cast<CSaveData>().ToList();
		Assert.Equal(100, list.Count);
		Assert.Equal(new[] { "a", "e", "c", "d", "b" }, list.Take(5).Select(d => d.m_szName));
		Assert.Equal("f73", list[99].m_szName);
		Assert.DoesNotContain(list, r => r.m_szName == "y");
	}

	[Fact]
	public void PacketMsg_WritesAndReadsEveryFieldTypeAndAString()
	{
		PacketMsg msg = new PacketMsg();
		msg.SetID(3);
		msg.Write((byte)0xAB); msg.Write((short)-2); msg.Write((ushort)0xBEEF); msg.Write(-70000);
		msg.Write(0xDEADBEEFu); msg.Write(-5000000000L); msg.Write(0x0102030405060708UL);
		msg.Write(1.5f); msg.Write(-2.25); msg.Write("Hé");

		// A 10-byte header, then each field at its own size; the string takes a 2-byte length of 6
		// and 6 bytes of data.
		Assert.Equal(10 + 1 + 2 + 2 + 4 + 4 + 8 + 8 + 4 + 8 + 2 + 6, msg.GetSize());
		Assert.Equal(3, msg.GetID());
		Assert.Equal(new byte[] { 6, 0, (byte)'H', 0, 0xE9, 0, 0, 0 }, msg.m_buf.Skip(msg.GetSize() - 8).Take(8));

		byte b = 0; short s = 0; ushort us = 0; int i = 0; uint ui = 0; long l = 0; ulong ul = 0; float f = 0; double d = 0; string str = null;
		msg.Read(ref b); msg.Read(ref s); msg.Read(ref us); msg.Read(ref i); msg.Read(ref ui);
		msg.Read(ref l); msg.Read(ref ul); msg.Read(ref f); msg.Read(ref d); msg.Read(ref str);
		Assert.Equal((0xAB, -2, 0xBEEF, -70000, 0xDEADBEEFu), (b, (int)s, (int)us, i, ui));
		Assert.Equal((-5000000000L, 0x0102030405060708UL, 1.5f, -2.25, "Hé"), (l, ul, f, d, str));
		// Reading past the written data leaves the target unchanged.
		uint past = 7;
		msg.Read(ref past);
		Assert.Equal(7u, past);
	}

	[Fact]
	public void Encryption_AddsTheKeysFromOffsetThreeAndDecryptionRestores()
	{
		PacketMsg msg = new PacketMsg();
		msg.SetID(5);
		msg.Write((byte)1);
		msg.Write(8u);
		msg.SetIsEncrypt(1);
		byte[] plain = msg.m_buf.Take(msg.GetSize()).ToArray();

		// Bytes 0 to 2 stay plain, byte 3 gets the first key and every later byte the second,
		// wrapping as a byte.
		msg.Encryption(7, 200);
		Assert.Equal(plain.Take(3), msg.m_buf.Take(3));
		Assert.Equal(1, msg.IsEncryptMsg());
		Assert.Equal((byte)(plain[3] + 7), msg.m_buf[3]);
		Assert.Equal((byte)(plain[4] + 200), msg.m_buf[4]);
		Assert.Equal((byte)(plain[14] + 200), msg.m_buf[14]);

		msg.Decryption(7, 200);
		Assert.Equal(plain, msg.m_buf.Take(plain.Length));
	}

	[Fact]
	public void ReceiveBuffer_SplitsTwoPacketsThatArriveTogetherAndJoinsOneInTwoParts()
	{
		NetManager._ServerDisconnect();
		PacketMsg welcome = new PacketMsg();
		welcome.SetID(0);
		welcome.Write((byte)9); welcome.Write((byte)250);
		PacketMsg ack = new PacketMsg();
		ack.SetID(2);
		ack.Write((byte)1); ack.Write("me");
		ack.SetIsEncrypt(1);
		// The ack is encrypted with the keys the welcome packet carries, so it can be read only
		// after the welcome is parsed.
		ack.Encryption(9, 250);
		byte[] both = welcome.m_buf.Take(welcome.GetSize()).Concat(ack.m_buf.Take(ack.GetSize())).ToArray();

		NetProbe.Arrive(both, 0, both.Length);
		Assert.Equal((9, 250), (NetManager.m_bFirstKey, NetManager.m_bSecondKey));
		Assert.True(NetManager.m_isLogIn);
		Assert.Equal(0u, NetManager.m_dwRead);

		NetManager.m_isLogIn = false;
		// Only 12 bytes of the ack arrive, so no login yet; the rest completes it and empties the
		// buffer.
		NetProbe.Arrive(both, welcome.GetSize(), 12);
		Assert.False(NetManager.m_isLogIn);
		NetProbe.Arrive(both, welcome.GetSize() + 12, ack.GetSize() - 12);
		Assert.True(NetManager.m_isLogIn);
		Assert.Equal(0u, NetManager.m_dwRead);
		NetManager._ServerDisconnect();
	}
}
