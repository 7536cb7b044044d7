/*
 * Opens the how-to scene from the title and drags across the screen to check its page slider: page
 * backgrounds sit 800 units apart, a quick long swipe moves them by one page, and the page markers
 * follow. Refused swipes, the English page limit and both ways back to the title are checked too.
 */
using UnityEngine;
using Xunit;

public class HowToTests
{
	static void Open()
	{
		Play.ToTitle();
		Play.Click("BT_HowTo");
		Play.UntilLoaded("HowToScene");
		// 0.3 s lets the scene settle before the first drag.
		Play.Seconds(0.3f);
	}

	/// <summary>Drags across the middle of the screen, dx pixels over the given frames, then waits for any slide to end.</summary>
	static void Swipe(float dx, int frames = 10)
	{
		// The drag is centred on x = 400; dx = 300 runs from 250 to 550, a rightward swipe.
		Program.Drag(new Vector2(400 - dx / 2, 240), new Vector2(400 + dx / 2, 240), frames);
		Play.Seconds(0.8f);
	}

	static float X(int i) { return Play.Find<CUIPosition>("BackGround_" + i).m_v3Position.x; }
	static string Marker(int i) { return Play.Find<GUITexture>("Page_" + i).texture.name; }

	[Fact]
	public void LeftSwipeSlidesOnePageAndTheMarkerFollows_RightSwipeGoesBack()
	{
		Open();
		Program.Drag(new Vector2(550, 240), new Vector2(250, 240), 10);
		// Still sliding two frames after the release: the move takes 0.6 s.
		Assert.InRange(X(0), -399f, 399f);
		Play.Seconds(0.8f);
		// One leftward swipe moves every page by 800, so page 1 sits where page 0 was.
		Assert.Equal(new[] { -400f, 400f, 1200f }, new[] { X(0), X(1), X(2) });
		Assert.Equal(new[] { "page_null", "page", "page_null" }, new[] { Marker(0), Marker(1), Marker(2) });

		Swipe(300);
		Assert.Equal(new[] { 400f, 1200f, 2000f }, new[] { X(0), X(1), X(2) });
		Assert.Equal(new[] { "page", "page_null", "page_null" }, new[] { Marker(0), Marker(1), Marker(2) });
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void SlowShortOverlappingOrFirstPageRightSwipesDoNothing()
	{
		Open();
		Swipe(300);      // right on the first page
		Swipe(-300, 30); // 0.62 s: too slow
		Swipe(-40);      // too short
		Assert.Equal(400f, X(0));
		Assert.Equal("page", Marker(0));

		// A second swipe while the first slide runs is dropped.
		Program.Drag(new Vector2(550, 240), new Vector2(250, 240), 5);
		Swipe(-300, 5);
		// Only one page moved, because the second swipe was dropped.
		Assert.Equal(-400f, X(0));
		Assert.Equal("page", Marker(1));
	}

	[Fact]
	public void EnglishStopsAtPageThreeWithTheFourthHidden()
	{
		Open();
		Assert.True(CLodingUIManager.m_isEnglish);
		// With English on, the fourth page and its marker are not active.
		Assert.Null(GameObject.Find("BackGround_3"));
		Assert.Null(GameObject.Find("Page_3"));
		Swipe(-300);
		Swipe(-300);
		Assert.Equal(-1200f, X(0));
		Assert.Equal(400f, X(2));
		Swipe(-300);
		// A further leftward swipe on the last page leaves the positions unchanged.
		Assert.Equal(-1200f, X(0));
		Assert.Equal(400f, X(2));
		Assert.Equal("page", Marker(2));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void EscapeOrAcceptClicksDisablesAdsAndOpensTheTitle(bool escape)
	{
		Open();
		Assert.Equal("E_the_frog_prince", Play.Find<AudioSource>("BGM").clip.name);
		Assert.True(Play.Find<AudioSource>("BGM").isPlaying);
		Assert.DoesNotContain("UI_Click_01", Play.Screen());

		// Either input leaves the scene the same way, so both cases check the same output.
		string output = Play.Output(() => { if (escape) Play.Press("Escape"); else Play.Click("BT_OK"); });
		Assert.Contains("activity: DisableAds", output);
		Assert.Equal("TitleScene", EngineHost.SceneName);
		Assert.Contains("sound UI_Click_01", Play.Screen());
		Assert.Equal(0, EngineHost.ErrorCount);
	}
}
