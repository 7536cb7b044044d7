/*
 * Starts the game through the test host and checks startup: an encrypted save file whose defaults
 * read back through the game's loader, a loading image shown briefly, then the title with its
 * music and ads enabled. Later starts on the same data folder show the file is kept, saved options
 * are applied and an unreadable file is rebuilt. The remaining tests cover the exit question and a
 * screen button.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTitleTests
{
	[Fact]
	public void StartUpWritesEncryptedSaveShowsLoadingAndOpensTheTitle()
	{
		string data = null;
		string output = Play.Output(() =>
		{
			data = Play.Start();
			Play.Frames(1);
			// The loading image is up one frame after start and gone two frames later.
			Assert.NotNull(GameObject.Find("LodingImage"));
			Play.Frames(2);
		});

		byte[] file = File.ReadAllBytes(Path.Combine(data, "SaveData.xml"));
		// The tag name never appears as plain text, so the stored contents are encrypted.
		Assert.DoesNotContain("SaveData", System.Text.Encoding.UTF8.GetString(file));
		// Read back through the game's own loader.
		CXMLManager.LoadData();
		Assert.Equal(20, CXMLManager.GetSaveDataList().Count);
		Assert.All(CXMLManager.GetSaveDataList().ToArray(), r => Assert.Equal(0, ((CSaveData)r).m_nPhoneID));
		Assert.Equal(1, CXMLManager.GetBGM());
		Assert.Equal(1, CXMLManager.GetSound());
		Assert.Equal(1, CXMLManager.m_xmlSaveData.GetElementsByTagName("PlayerName").Count);
		Assert.Equal(1, CXMLManager.m_xmlSaveData.GetElementsByTagName("LastUseData").Count);

		Assert.Equal("TitleScene", EngineHost.SceneName);
		Assert.Null(GameObject.Find("LodingImage"));
		AudioSource bgm = Play.Find<AudioSource>("BGM");
		Assert.True(bgm.isPlaying);
		Assert.Equal("E_ENDING_8_PUCK", bgm.clip.name);
		Assert.Equal(0.4f, bgm.volume);
		Assert.Contains("activity: EnableAds", output);
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void ASecondStartKeepsTheFileAndAppliesItsOptions()
	{
		string data = Play.ToTitle();
		string path = Path.Combine(data, "SaveData.xml");
		byte[] first = File.ReadAllBytes(path);
		Play.ToTitle(data);
		// A second start leaves the file byte for byte unchanged.
		Assert.Equal(first, File.ReadAllBytes(path));

		// Options saved off are read back and applied at the next start.
		Play.Find<CSoundManager>("SoundManager").BGM_Off();
		CXMLManager.SaveData();
		Play.ToTitle(data);
		Assert.False(Play.Find<CSoundManager>("SoundManager").m_isBGM_On);
		// With BGM off its volume is 0, while effects on Sound_0 stay at 1.
		Assert.Equal(0f, Play.Find<AudioSource>("BGM").volume);
		Assert.Equal(1f, Play.Find<AudioSource>("Sound_0").volume);

		// A save file that cannot be read is made anew at the next start.
		File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
		Play.ToTitle(data);
		Assert.Equal("TitleScene", EngineHost.SceneName);
		Assert.Equal(20, CXMLManager.GetSaveDataList().Count);
	}

	[Fact]
	public void ExitQuestionOpensClosesAndQuits()
	{
		Play.ToTitle();
		Play.Press("Escape");
		Assert.Equal("Are you sure you want to exit?", Play.Find<GUIText>("Text").text);
		// Opening the question plays a sound on Sound_0.
		Assert.True(Play.Find<AudioSource>("Sound_0").isPlaying);

		Play.Click("BT_No");
		Assert.Null(GameObject.Find("PopUp"));
		Assert.False(EngineHost.QuitRequested);

		Play.Press("Escape");
		Play.Click("BT_Yes");
		Assert.True(EngineHost.QuitRequested);
	}

	[Fact]
	public void ScreenButtonPlaysTheClickAndOpensItsScene()
	{
		Play.ToTitle();
		string output = Play.Output(() => Play.Click("BT_HowTo"));
		Assert.Contains("activity: EnableAds", output);
		Play.UntilLoaded("HowToScene");
		// The click sound is played when the button is pressed.
		Assert.Contains("UI_Click_01", Play.Screen());
	}
}
