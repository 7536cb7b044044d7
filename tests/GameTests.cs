/*
 * Drives the game scene through the host with the Play helpers, reading results from textures,
 * digit images, static fields and UI positions. Each scenario starts at the title with a fixed
 * random seed, clicks Start and waits for the play state. Shot then plays single pucks: it waits
 * for a pass, steers the skater with the arrow keys, times the D key against the puck, and
 * collects what appears on the way. The rule checks skip the input. They set private CGameManager
 * fields by reflection and call its methods through SendMessage, so the score, grade and level
 * rules can be checked in isolation.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>GameScene: playing a level, the level clear, time over and the pause menu, through the scenes the host builds.</summary>
public class GameTests
{
	/// <summary>
	/// GameObject.Find returns null for inactive objects, which is what Active relies on; Tex on an
	/// inactive name throws instead.
	/// </summary>
	static GameObject Obj(string name) { return GameObject.Find(name); }
	/// <summary>
	/// Looked up on every use because a scene reload replaces the manager, so a stored reference
	/// would point at a destroyed object.
	/// </summary>
	static CGameManager Game { get { return Play.Find<CGameManager>("GameManager"); } }
	static CTImeGaugeUIManager Gauge { get { return Play.Find<CTImeGaugeUIManager>("TimeGaugeUI"); } }
	/// <summary>
	/// One image object shows both the count-down digits and the hit grades, so its texture name is
	/// read for either.
	/// </summary>
	static GameObject HitImage { get { return Play.Find<CHitUIManager>("HitUI").m_HitUI; } }
	static string Tex(string name) { return Obj(name).guiTexture.texture.name; }
	static string Tex(GameObject go) { return go.guiTexture.texture.name; }
	static bool Active(string name) { return Obj(name) != null; }
	/// <summary>
	/// State and Step are static fields on CGameManager, so they can be read without holding a
	/// manager reference.
	/// </summary>
	static eGAME_STATE State { get { return CGameManager.m_eGameState; } }
	static ePLAY_STATE Step { get { return CGameManager.m_ePlayState; } }

	/// <summary>A private field of a game script, where a rule test drives the state directly.</summary>
	static void Set(object o, string field, object value) { o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value); }
	/// <summary>
	/// Like Set, only a non-public instance field of the object's own type is found; a misspelt
	/// name makes GetField return null and the call throw.
	/// </summary>
	static object Get(object o, string field) { return o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o); }

	/// <summary>
	/// The condition is checked before each frame, so it can pass with no frames run; the final
	/// assert makes a timeout fail instead of letting the scenario continue in the wrong state.
	/// </summary>
	static void Until(Func<bool> done, int frames = 1000)
	{
		// With frames = 400, at most 400 frames run, one at a time, stopping as soon as done() is
		// true.
		for (int i = 0; i < frames && !done(); ++i) Play.Frames(1);
		Assert.True(done(), "condition not reached");
	}

	/// <summary>The digits' texture names joined, e.g. "0 1 0" for ClearPerfect_100, _10, _1.</summary>
	static string Digits(params string[] names) { return string.Join(" ", Array.ConvertAll(names, n => Tex(n).Substring(4))); }

	/// <summary>Title, Start, the count-down, until play starts.</summary>
	static string ToPlay(int seed, string data = null)
	{
		// The seed is set after the title loads, so the game's random draws from Start onward
		// repeat from run to run; the data folder is returned so a later start can reuse the saved
		// options.
		data = Play.ToTitle(data);
		UnityEngine.Random.seed = seed;
		Play.Click("BT_Start");
		Play.UntilLoaded("GameScene");
		// 400 frames leaves room for the loading screen and the full count-down.
		Until(() => State == eGAME_STATE.PLAY, 400);
		return data;
	}

	/// <summary>
	/// One puck: the arrow keys steer the skater to the marked point, which makes the machine pass at once and steer the
	/// puck to the stick; D is held and released when the puck is about to reach the stick (none of it when !shoot).
	/// Returns the names seen on the way: goalie animations and objects made from templates.
	/// </summary>
	static HashSet<string> Shot(bool shoot = true)
	{
		// Collects names as a set, so a name seen on many frames is stored once.
		HashSet<string> seen = new HashSet<string>();
		// look returns its argument unchanged, so it can wrap the done condition of Until and
		// sample the scene on every frame that is checked.
		Func<bool, bool> look = done =>
		{
			seen.Add(Play.Find<CGoalieAnimation>("Goalie").m_szAnimationName);
			foreach (GameObject go in EngineHost.Objects) if (go.name.EndsWith("(Clone)")) seen.Add(go.name);
			// Screen lines are trimmed so they compare equal to strings such as "texture Hit:
			// hit_PERFECT".
			foreach (string line in Play.Screen().Split('\n')) if (line.Contains("texture Hit:") || line.Contains("texture GoalIn:")) seen.Add(line.Trim());
			return done;
		};
		// A new puck is only ready when the machine holds it in WAIT_PASS.
		Until(() => Step == ePLAY_STATE.WAIT_PASS);
		Transform skater = Obj("Character").transform;
		Vector3 target = Obj("PuckTarget").transform.position;
		// Key order matches the down array below: +x, -x, +z, -z.
		KeyCode[] keys = { KeyCode.RightArrow, KeyCode.LeftArrow, KeyCode.UpArrow, KeyCode.DownArrow };
		Until(() =>
		{
			Vector3 d = target - skater.position;
			// A one-unit dead zone on each axis, so d = (3, 0, -0.5) presses only RightArrow and
			// the skater stops near the point instead of oscillating.
			bool[] down = { d.x > 1f, d.x < -1f, d.z > 1f, d.z < -1f };
			// When !shoot every key is released, so the skater stays put and the machine is left
			// to pass on its own.
			for (int k = 0; k < 4; ++k) EngineHost.SetKey(keys[k], shoot && down[k]);
			return look(Step != ePLAY_STATE.WAIT_PASS);
		}, 400);
		// Releasing the arrows keeps the skater from drifting on through the shot.
		foreach (KeyCode k in keys) EngineHost.SetKey(k, false);
		Rigidbody puck = Obj("Puck").rigidbody;
		// The stick point is taken as the skater's position plus this local offset.
		Vector3 stick = Obj("FrontShootPos").transform.localPosition;
		EngineHost.SetKey(KeyCode.D, shoot);
		// D is released once the puck is within the distance it covers in 0.08 s; at speed 10 that
		// is 0.8 units. With !shoot the condition holds at once and D is never pressed.
		Until(() => look(!shoot || Vector3.Distance(puck.transform.position, skater.position + stick) < puck.velocity.magnitude * 0.08f), 300);
		EngineHost.SetKey(KeyCode.D, false);
		// Waits until the puck leaves the pass and end steps, which means the next puck has begun.
		Until(() => look(Step != ePLAY_STATE.END && Step != ePLAY_STATE.PASS), 500);
		Play.Frames(1);
		return seen;
	}

	[Fact]
	public void PlayLevel_CountsDown_MachinesPass_SkaterMovesAndShoots_GoalsScoreAndCombo()
	{
		// The scene is started by hand instead of through ToPlay so the count-down images can be
		// recorded while it runs.
		Play.ToTitle();
		UnityEngine.Random.seed = 5;
		List<string> count = new List<string>();
		string output = Play.Output(() =>
		{
			Play.Click("BT_Start");
			Play.UntilLoaded("GameScene");
			Until(() =>
			{
				// A texture is added only when it differs from the last one recorded, so the four
				// count-down images appear once each however many frames they stay up.
				if (HitImage.active && (count.Count == 0 || count[count.Count - 1] != Tex(HitImage))) count.Add(Tex(HitImage));
				return State == eGAME_STATE.PLAY;
			}, 400);
		});
		Assert.Equal(new[] { "count_3", "count_2", "count_1", "count_GO" }, count);
		Assert.Contains("activity: DisableAds", output);

		// The left machine passes first: the puck waits on it while it turns to the marked point with its siren on.
		Until(() => Step == ePLAY_STATE.WAIT_PASS);
		Transform left = Obj("Machine_Left").transform, target = Obj("PuckTarget").transform;
		// The waiting puck rests 0.0575 units above the machine's position.
		Assert.Equal(left.position + Vector3.up * 0.0575f, Obj("Puck").transform.position);
		Play.Frames(40);
		// After 40 frames the machine faces the marked point to within 3.1 degrees.
		Assert.True(Vector3.Angle(left.forward, target.position - left.position) < 3.1f);
		Assert.True(Active("Siren"));

		// A drag up on the stick skates toward the goal; the knob follows the finger.
		Program.Drag(new Vector2(100, 100), new Vector2(100, 150), 10);
		Assert.True(Obj("Character").transform.position.z > 0.2f);
		Assert.DoesNotContain("texture Hit:", Play.Screen());

		// The gauge is kept from before the goal so the time added by scoring can be seen.
		float gauge = Gauge.m_fTargetGauge;
		HashSet<string> seen = Shot();
		Assert.Equal("hit_PERFECT", Tex(HitImage));
		Assert.Contains("texture Hit: hit_PERFECT", seen);
		Assert.Contains("texture GoalIn: goal_GOALIN", seen);
		Assert.Contains(seen, s => s.StartsWith("DEFENCE_"));
		Assert.Contains("ShootEffect(Clone)", seen);
		Assert.Contains("PuckTargetEnd(Clone)", seen);
		// Every object cloned during the shot has been removed by the time Shot returns.
		Assert.DoesNotContain(EngineHost.Objects, go => go.name.EndsWith("(Clone)"));
		Assert.Equal("goal_GOALIN", Tex(Play.Find<CHitUIManager>("HitUI").m_GoalInUI));
		Assert.Equal("0 1", Digits("LeftNumber_10", "LeftNumber_1"));
		// The 200 points of one perfect goal, shown as six digits.
		Assert.Equal("0 0 0 2 0 0", Digits("Score_100000", "Score_10000", "Score_1000", "Score_100", "Score_10", "Score_1"));
		Assert.True(Gauge.m_fTargetGauge > gauge);

		// The right machine passes next; a second goal in a row shows the combo.
		Until(() => Step == ePLAY_STATE.WAIT_PASS);
		Assert.Equal(Obj("Machine_Right").transform.position + Vector3.up * 0.0575f, Obj("Puck").transform.position);
		Shot();
		Assert.Equal("0 2", Digits("LeftNumber_10", "LeftNumber_1"));
		Assert.Equal("2", Tex("Combo_Center").Substring(4));
		// 200 for the first goal plus 300 for the second perfect goal with the combo of 2.
		Assert.Equal(500, CGameManager.m_nScore);

		// A pass nobody takes ends the combo and scores nothing.
		Shot(false);
		Play.Frames(30);
		// A missed puck hides the combo display.
		Assert.False(Active("ComboUI"));
		Assert.Equal(500, CGameManager.m_nScore);

		// An arrow key puts the knob at full reach. A wind-up turns toward the goal, holds its turn while paused and
		// outlasts the stick's release; the shot ends back in idle.
		Until(() => Step == ePLAY_STATE.WAIT_PASS);
		CCharacterController character = Play.Find<CCharacterController>("Character");
		EngineHost.SetKey(KeyCode.RightArrow, true);
		Play.Frames(20);
		// Holding an arrow for 20 frames puts the knob at its full-reach position (150, 380, 4).
		Assert.Equal(new Vector3(150, 380, 4), Play.Find<CUIPosition>("Controller").m_v3Position);
		EngineHost.SetKey(KeyCode.D, true);
		// Escape pauses while D is still held for the wind-up.
		Play.Press("Escape");
		Vector3 facing = character.transform.forward;
		Play.Frames(15);
		// Over 15 paused frames the skater turns by less than 0.1 degrees.
		Assert.True(Vector3.Angle(facing, character.transform.forward) < 0.1f);
		Assert.Equal("ReadyShootState", character.m_szState);
		EngineHost.SetKey(KeyCode.RightArrow, false);
		// Resuming first and releasing D afterward checks that the shot completes from the held
		// wind-up.
		Play.Click("BT_PauseDummy");
		EngineHost.SetKey(KeyCode.D, false);
		Until(() => character.m_szState == "IdleState", 200);
		// No engine errors were logged during the whole level.
		Assert.Equal(0, EngineHost.ErrorCount);
	}

	[Fact]
	public void LevelClear_ShowsTheLevel_NextStartsLevel2_QuitRequestsTheResult()
	{
		// Seed 7 and one missed puck give exactly one fail before ten goals clear level 1.
		ToPlay(7);
		Shot(false);
		// Two extra frames let the clear screen draw its digits.
		string output = Play.Output(() => { for (int i = 0; i < 10; ++i) Shot(); Play.Frames(2); });
		Assert.Equal(eGAME_STATE.SCORE, State);
		Assert.Contains("activity: EnableAds", output);
		Assert.False(Active("Controller"));
		Assert.Equal("0 1", Digits("ClearLevel_10", "ClearLevel_1"));
		// 10 perfect, 0 good and 1 fail, with a combo of 10 from the unbroken run of goals.
		Assert.Equal("0 1 0", Digits("ClearPerfect_100", "ClearPerfect_10", "ClearPerfect_1"));
		Assert.Equal("0 0 0", Digits("ClearGood_100", "ClearGood_10", "ClearGood_1"));
		Assert.Equal("0 0 1", Digits("ClearFail_100", "ClearFail_10", "ClearFail_1"));
		Assert.Equal("0 1 0", Digits("ClearCombo_100", "ClearCombo_10", "ClearCombo_1"));
		int level1 = CGameManager.m_nTotalScore;
		// The total is padded to six digits and spaced like Digits; 1234 becomes "0 0 1 2 3 4".
		Assert.Equal(string.Join(" ", level1.ToString("000000").ToCharArray()), Digits("ClearScore_100000", "ClearScore_10000", "ClearScore_1000", "ClearScore_100", "ClearScore_10", "ClearScore_1"));

		// Quit asks; No closes the question. Next starts level 2: 10 goals, 57 s.
		Play.Click("BT_ClearQuit");
		Assert.Equal(Define.MESSAGE_ENG_04, Obj("Text").guiText.text);
		Play.Click("BT_Cancle");
		Assert.False(Active("PopUp"));
		output = Play.Output(() => { Play.Click("BT_Next"); Until(() => State == eGAME_STATE.PLAY, 400); });
		Assert.Contains("activity: DisableAds", output);
		Assert.False(Active("ClearUI"));
		Assert.True(Active("Controller"));
		Assert.Equal("0 2", Digits("Level_10", "Level_1"));
		// Left 00 and right 10: no goals yet out of the level-2 target of 10.
		Assert.Equal("0 0 1 0", Digits("LeftNumber_10", "LeftNumber_1", "RightNumber_10", "RightNumber_1"));
		Play.Frames(285);
		// The assertion treats 285 frames as 5.7 s of the 57 s limit: 1 - 5.7/57 = 0.9, checked to
		// three decimals.
		Assert.Equal(1f - 5.7f / 57f, Gauge.m_fTargetGauge, 3);

		for (int i = 0; i < 10; ++i) Shot();
		Play.Frames(2);
		Assert.Equal("0 2", Digits("ClearLevel_10", "ClearLevel_1"));
		Play.Click("BT_ClearQuit");
		// Reset to 0 so that the value 2 afterward shows that Accept wrote the totals.
		CResultUIManager.m_nTotalLevel = 0;
		Play.Click("BT_Accept");
		Assert.Equal(eGAME_STATE.GO_RESULT, State);
		Assert.Equal(2, CResultUIManager.m_nTotalLevel);
		// Perfect counts add up across levels: 10 in each of the two levels.
		Assert.Equal(20, CResultUIManager.m_nPerfect);
		Assert.True(CResultUIManager.m_nFail >= 1);
		Assert.True(CResultUIManager.m_nCombo >= 10);
		Assert.True(CResultUIManager.m_nTotalScore > level1);
		Assert.Equal(CGameManager.m_nTotalScore, CResultUIManager.m_nTotalScore);
	}

	[Fact]
	public void TimeOver_SlidesInThenRequestsTheResultWithTheTotals()
	{
		ToPlay(11);
		Shot();
		Assert.Equal(200, CGameManager.m_nScore);
		// -1 marks the result fields as not yet written, so the moment they are filled can be
		// seen.
		CResultUIManager.m_nTotalScore = CResultUIManager.m_nTotalLevel = -1;
		// Up to 5000 frames for the level's time to run out with nobody playing.
		Until(() => State == eGAME_STATE.TIMEOVER, 5000);
		string screen = Play.Screen();
		Assert.Contains("sound C_TimeOver", screen);
		Assert.Contains("sound C_GameOver", screen);
		// 2.9 s into time over, the banners are in place but no result has been requested yet.
		Play.Seconds(2.9f);
		Assert.Equal(new Vector3(400, 120, 9), Play.Find<CUIPosition>("TimeOver_Up").m_v3Position);
		Assert.Equal(new Vector3(400, 360, 9), Play.Find<CUIPosition>("TimeOver_Down").m_v3Position);
		Assert.Equal(eGAME_STATE.TIMEOVER, State);
		Assert.Equal(-1, CResultUIManager.m_nTotalLevel);

		// By 3.1 s, the result has been requested and the totals are filled in.
		Play.Seconds(0.2f);
		Assert.Equal(eGAME_STATE.GO_RESULT, State);
		Assert.Equal(1, CResultUIManager.m_nTotalLevel);
		Assert.Equal(200, CResultUIManager.m_nTotalScore);
		Assert.Equal(1, CResultUIManager.m_nPerfect);
		Assert.Equal(0, CResultUIManager.m_nGood + CResultUIManager.m_nBad);
		Assert.True(CResultUIManager.m_nFail > 0);
		// The lone goal gives a combo of 1.
		Assert.Equal(1, CResultUIManager.m_nCombo);
	}

	[Fact]
	public void Pause_StopsTimersAndPuck_SlidesButtonsAndBlind_Resumes()
	{
		Play.ToTitle();
		UnityEngine.Random.seed = 3;
		Play.Click("BT_Start");
		Play.UntilLoaded("GameScene");
		Until(() => State == eGAME_STATE.COUNT, 200);
		Play.Press("Escape");
		// Escape during the count-down does not pause; the state stays COUNT and no blind appears.
		Assert.Equal(eGAME_STATE.COUNT, State);
		Assert.False(Active("PauseBlind"));

		// Paused with the pass under way: the puck, its timer and the gauge hold for 5 s.
		Until(() => Step == ePLAY_STATE.END, 600);
		// Three frames into the END step, so the puck is already moving when play is paused.
		Play.Frames(3);
		Play.Press("Escape");
		Assert.Equal(eGAME_STATE.PAUSE, State);
		Transform puck = Obj("Puck").transform;
		Vector3 held = puck.position;
		float gauge = Gauge.m_fTargetGauge;
		Play.Seconds(5f);
		Assert.Equal(held, puck.position);
		Assert.Equal(ePLAY_STATE.END, Step);
		// Neither the puck, the play step nor the gauge changes over 5 paused seconds.
		Assert.Equal(gauge, Gauge.m_fTargetGauge);
		Assert.Equal(40f, Play.Find<CUIPosition>("BT_Option").m_v3Position.x);
		Assert.Equal("resume", Tex("BT_Pause"));
		Assert.Equal(0.5f, Obj("PauseBlind").guiTexture.color.a, 3);

		Play.Click("BT_PauseDummy");
		Play.Frames(15);
		Assert.Equal(eGAME_STATE.PLAY, State);
		// Resuming slides the option button back from x = 40 to x = -80 within 15 frames.
		Assert.Equal(-80f, Play.Find<CUIPosition>("BT_Option").m_v3Position.x);
		Assert.Equal("pause", Tex("BT_Pause"));
		Assert.False(Active("PauseBlind"));
		// The puck moves again after the resume.
		Assert.NotEqual(held, puck.position);

		// A pause asked for while the buttons slide back is refused and play goes on; a resume asked for while they
		// slide in is refused and the pause holds.
		Play.Press("Escape");
		// Waiting 15 frames each time lets a slide finish, so only the requests sent mid-slide are
		// refused.
		Play.Frames(15);
		Play.Click("BT_PauseDummy");
		Play.Press("Escape");
		Assert.Equal(eGAME_STATE.PLAY, State);
		Play.Frames(15);
		Play.Press("Escape");
		Play.Click("BT_PauseDummy");
		Assert.Equal(eGAME_STATE.PAUSE, State);
		Assert.True(Active("PauseBlind"));
		Play.Frames(15);
		Play.Click("BT_PauseDummy");
		Play.Frames(15);
		Assert.Equal(eGAME_STATE.PLAY, State);
		Assert.False(Active("PauseBlind"));
	}

	[Fact]
	public void PauseMenu_OptionsAreSavedAndReadBack_RestartReloads_QuitOpensTheTitle()
	{
		// The data folder is kept so the saved options can be read back after a fresh start.
		string data = ToPlay(3);
		Play.Click("BT_PauseDummy");
		Play.Frames(15);
		Play.Click("BT_Option");
		Assert.Equal("on off", Tex("BGM_On") + " " + Tex("BGM_Off"));
		Play.Click("BGM_Off");
		Play.Click("Sound_Off");
		// Each pair shows the chosen button as "on" and the other as "off".
		Assert.Equal("off on off on", Tex("BGM_On") + " " + Tex("BGM_Off") + " " + Tex("Sound_On") + " " + Tex("Sound_Off"));
		Assert.Equal(0f, Play.Find<AudioSource>("BGM").volume);
		Assert.Equal(0f, Play.Find<AudioSource>("Sound_0").volume);
		Play.Click("BT_Close");
		Assert.False(Active("PopUpOption"));

		// Kept to show that the restart destroys this manager.
		CGameManager before = Game;
		Play.Click("BT_ReStart");
		Assert.Equal(Define.MESSAGE_ENG_02, Obj("Text").guiText.text);
		Play.Click("BT_Accept");
		Play.UntilLoaded("GameScene");
		// A destroyed Unity object converts to false, so this passes only if the reload replaced
		// the manager.
		Assert.False(before);

		// The reloaded options show the choice; Escape while paused asks to go back to the title.
		Until(() => State == eGAME_STATE.PLAY, 400);
		Play.Press("Escape");
		Play.Frames(15);
		Play.Click("BT_Option");
		// After the reload the BGM option still shows off, read back from the saved data.
		Assert.Equal("off on", Tex("BGM_On") + " " + Tex("BGM_Off"));
		Play.Click("BT_Close");
		Play.Press("Escape");
		Assert.Equal(Define.MESSAGE_ENG_03, Obj("Text").guiText.text);
		Play.Click("BT_Accept");
		Play.UntilLoaded("TitleScene");

		// A fresh start in the same data folder restores both sound options and applies them to
		// the BGM volume.
		Play.ToTitle(data);
		Assert.False(Play.Find<CSoundManager>("SoundManager").m_isBGM_On);
		Assert.False(Play.Find<CSoundManager>("SoundManager").m_isSound_On);
		Assert.Equal(0f, Play.Find<AudioSource>("BGM").volume);
	}

	[Fact]
	public void CalcShoot_GradesTheTimeTheStickIsAway_DoubledWhenThePuckIsPastIt()
	{
		ToPlay(3);
		Until(() => Step == ePLAY_STATE.WAIT_PASS);
		Transform skater = Obj("Character").transform, puck = Obj("Puck").transform;
		// Moving the skater straight onto the marked point triggers the pass without any steering.
		skater.position = Obj("PuckTarget").transform.position;
		Until(() => Step == ePLAY_STATE.END);
		Vector3 stick = skater.position + Obj("FrontShootPos").transform.localPosition;
		Func<float, float, string> grade = (ahead, speed) =>
		{
			// The puck is placed ahead of the stick along z and sent toward it, so ahead / speed
			// is the time it is away: 0.5 / 10 = 0.05 s.
			puck.position = stick + new Vector3(0f, 0f, ahead);
			puck.GetComponent<Rigidbody>().velocity = new Vector3(0f, 0f, -speed);
			// The texture is cleared so that a newly shown grade can be told apart from an old
			// one.
			HitImage.guiTexture.texture = null;
			Game.CalcShoot();
			// Up to 12 frames for a grade to appear; if none appears the result is "none".
			for (int i = 0; i < 12 && HitImage.guiTexture.texture == null; ++i) Play.Frames(1);
			return HitImage.guiTexture.texture == null ? "none" : Tex(HitImage);
		};
		Assert.Equal("hit_PERFECT", grade(0.5f, 10f));
		Assert.Equal("hit_GOOD", grade(1.5f, 10f));
		Assert.Equal("hit_BAD", grade(2.5f, 10f));
		// 0.35 s away shows no grade at all.
		Assert.Equal("none", grade(3.5f, 10f));
		// The puck is past the stick, so its 2.2 / 40 = 0.055 s is doubled to 0.11 s, between the
		// perfect 0.05 s case and the good 0.15 s case.
		Assert.Equal("hit_GOOD", grade(-2.2f, 40f));
	}

	[Fact]
	public void CalcScore_HitPlusGradeTimesCombo_PointPlusTriples_MissBreaksTheCombo()
	{
		ToPlay(3);
		CGameManager game = Game;
		Func<eSHOOT_LEVEL, bool, bool, int> puck = (grade, goal, special) =>
		{
			// Sets the grade, whether the puck was hit and whether it was the special puck, as a
			// shot would before scoring.
			Set(game, "m_eCurShoot", grade);
			Set(game, "m_isHitPuck", grade != eSHOOT_LEVEL.FAIL);
			Set(game, "m_isSpecialPuck", special);
			// Goal is sent only for pucks that count as goals, before CalcScore adds the points.
			if (goal) game.SendMessage("Goal");
			game.SendMessage("CalcScore");
			return CGameManager.m_nScore;
		};
		// The score rises by 200, 300, 100, 170, 700, 250 and 0 across the seven pucks.
		Assert.Equal(200, puck(eSHOOT_LEVEL.PERFECT, true, false));
		Assert.Equal(500, puck(eSHOOT_LEVEL.PERFECT, true, false));
		Assert.Equal(600, puck(eSHOOT_LEVEL.PERFECT, false, false));
		Assert.Equal(770, puck(eSHOOT_LEVEL.GOOD, true, false));
		Assert.Equal(1470, puck(eSHOOT_LEVEL.PERFECT, true, true));
		Assert.Equal(1720, puck(eSHOOT_LEVEL.BAD, true, false));
		Assert.Equal(1720, puck(eSHOOT_LEVEL.FAIL, false, false));

		game.SendMessage("Result");
		// Four perfects, and a combo of 3 from the good, special and bad goals in a row.
		Assert.Equal(new[] { 4, 1, 1, 1, 3 }, new[] { CResultUIManager.m_nPerfect, CResultUIManager.m_nGood, CResultUIManager.m_nBad,
			CResultUIManager.m_nFail, CResultUIManager.m_nCombo });
	}

	[Fact]
	public void NextLevel_TargetRisesEveryThirdLevel_TimeDrops3sDownTo30()
	{
		ToPlay(3);
		// The result UI is made active before NextLevel is sent.
		Game.m_ResultUI.SetActiveRecursively(true);
		Func<int, string> next = levels =>
		{
			for (int i = 0; i < levels; ++i) Game.SendMessage("NextLevel");
			// Reads the target digits and the private time limit after the requested number of
			// level-ups.
			return Digits("RightNumber_10", "RightNumber_1") + " " + Get(Gauge, "m_fTimeLimite");
		};
		// Level 2 has a target of 10 and 57 s; level 3 has 11 and 54 s.
		Assert.Equal("1 0 57", next(1));
		Assert.Equal("1 1 54", next(1));
		// Nine more levels raise the target to 14. Taking 3 s per level off 54 s would go below 30
		// s, so the limit stops at 30.
		Assert.Equal("1 4 30", next(9));
	}

	[Fact]
	public void TimeBonus_AddsToTheGauge_CappedAtFull()
	{
		ToPlay(3);
		CTImeGaugeUIManager gauge = Gauge;
		gauge.m_fTargetGauge = 0.5f;
		gauge.SendMessage("TimeBonus", 0.15f);
		Play.Frames(15);
		// 0.5 + 0.15 is reached within 15 frames, up to 0.65.
		Assert.InRange(gauge.m_fTargetGauge, 0.644f, 0.65f);
		gauge.SendMessage("TimeBonus", 0.45f);
		Play.Frames(1);
		// 0.65 + 0.45 would be 1.1, but the gauge stops at full.
		Assert.InRange(gauge.m_fTargetGauge, 0.999f, 1f);
		Play.Frames(50);
		// A full gauge is drawn at close to 300 units wide.
		Assert.InRange(Play.Find<CUIScale>("Gauge").m_v3Scale.x, 290f, 300f);
	}
}
