/*
 * Builds the game scene entirely in code: world objects first (camera, the skater with its clips
 * and two shoot points, puck, goalie, two machines, puck target, rink colliders), then the UI tree
 * under UISet, with the game's controllers (CGameManager and those on skater, puck, camera and
 * input) attached last and wired to objects made earlier. GameManager and InputManager start as
 * empty objects so buttons and UI managers can name them as targets before their components exist.
 * UI pieces go through Kit.Ui in the 800x480 layout, and the private helpers build the repeated
 * parts: clip sets, box colliders, machines, effect templates, fading images and digit rows.
 */
using UnityEngine;

/// <summary>GameScene (../shared/SCENES.md section 3): the rink, skater, puck, goalie, machines and the play UI.</summary>
static partial class Scenes
{
	static void GameScene()
	{
		GameObject camera = Kit.Obj("Main Camera");
		camera.transform.position = new Vector3(0f, 12.5f, -25.5f);
		camera.AddComponent<Camera>();
		// Empty for now; these objects must exist here because the shoot button, the clear screen,
		// the time gauge and several controllers below take them as targets, while their
		// components are added only at the end.
		GameObject manager = Kit.Obj("GameManager");
		GameObject input = Kit.Obj("InputManager");

		// The skater: 14 clips under their imported names, the arrow and the two stick points.
		GameObject character = Kit.Obj("Character");
		// Runs before CCharacterAnimation is attached, so the Animation component already holds
		// every state when that component is added.
		Clips(character, "idle02", "ready", "dribble_stop_left", "dribble_stop_right", "forward_skating",
			"slap_shot_forehand_downswing", "slap_shot_forehand_backswing", "slap_shot_forehand_backswing_stop",
			"slap_shot_forehand_half_downswing", "wrist_shot_backswing_02", "wrist_shot_backswing_stop",
			"wrist_shot_backswing_downswing", "turn_left", "turn_right");
		character.AddComponent<CCharacterAnimation>();
		Kit.Obj("arrow", character);
		GameObject front = Kit.Obj("FrontShootPos", character);
		// The two shoot points mirror each other (x +0.6 and -0.6 in the skater's space, 1.2
		// ahead) at 0.0575, the height of the puck's centre.
		front.transform.localPosition = new Vector3(0.6f, 0.0575f, 1.2f);
		GameObject back = Kit.Obj("BackShootPos", character);
		back.transform.localPosition = new Vector3(-0.6f, 0.0575f, 1.2f);

		GameObject puck = Kit.Obj("Puck");
		puck.transform.position = new Vector3(0f, 0.0575f, 7f);
		puck.AddComponent<Rigidbody>();
		// The 0.115-high box centred on the puck at y 0.0575 reaches down to 0.0575 - 0.0575 = 0,
		// the top of the Ice box.
		Box(puck, Vector3.zero, new Vector3(0.3f, 0.115f, 0.3f), false);
		puck.AddComponent<TrailRenderer>().enabled = false;
		puck.AddComponent<Light>().enabled = false;

		// The goalie's own box collider, from the ice up.
		GameObject goalie = Kit.Obj("Goalie");
		goalie.transform.position = new Vector3(0f, 0.0575f, 44.2f);
		goalie.transform.forward = -Vector3.forward;
		Box(goalie, new Vector3(0f, 1.2f, 0f), new Vector3(2.8f, 2.4f, 0.8f), false);
		Clips(goalie, "front_stand", "frontback_walk", "butterfly_left_defense", "left_sliding", "left_up_defense",
			"butterfly_right_defense", "right_sliding", "right_up_defense", "center_defense", "center_up_defense", "front_defense");
		goalie.AddComponent<CGoalieAnimation>();
		goalie.AddComponent<CGoalieController>().m_szState = "IdleState";

		GameObject left = Machine("Machine_Left", -15f), right = Machine("Machine_Right", 15f);

		GameObject target = Kit.Obj("PuckTarget");
		target.transform.position = new Vector3(0f, 0f, 12f);
		// The target gets its clip first and is deactivated afterwards, so it starts hidden with
		// its Animation already set up.
		Clips(target, "fx_tuto_iight");
		target.active = false;

		// The rink (3e): ice, goal frame and thick back net named "Goal...", the "Score" trigger in the cage, Wall_Back.
		Box(Kit.Obj("Ice"), new Vector3(0f, -0.5f, 21.5f), new Vector3(50f, 1f, 67f), false);
		// The ice spans x -25 to 25 and z -12 to 55, top at y 0. Posts at x ±1.6, 0.2 thick, leave
		// an opening from -1.5 to 1.5, and the bar's underside at 2.5 - 0.1 = 2.4 meets their
		// tops: a mouth 3 wide and 2.4 high.
		Box(Kit.Obj("Goal_PostL"), new Vector3(-1.6f, 1.2f, 50.2f), new Vector3(0.2f, 2.4f, 2f), false);
		Box(Kit.Obj("Goal_PostR"), new Vector3(1.6f, 1.2f, 50.2f), new Vector3(0.2f, 2.4f, 2f), false);
		Box(Kit.Obj("Goal_Bar"), new Vector3(0f, 2.5f, 50.2f), new Vector3(3.4f, 0.2f, 2f), false);
		Box(Kit.Obj("Goal_Net"), new Vector3(0f, 1.3f, 52.6f), new Vector3(3.4f, 2.6f, 2.8f), false);
		// The only trigger: 3 x 2.4 fills the mouth, and 1.95 deep about 50.25 it spans z 49.275
		// to 51.225, overlapping the net's front face at 51.2 by 0.025.
		Box(Kit.Obj("Score"), new Vector3(0f, 1.2f, 50.25f), new Vector3(3f, 2.4f, 1.95f), true);
		// Spans z -12 to -10, over the ice's near edge, and is 60 wide against the ice's 50.
		Box(Kit.Obj("Wall_Back"), new Vector3(0f, 1f, -11f), new Vector3(60f, 2f, 2f), false);

		// Ten textures named num_0 to num_9, so index d holds digit d; the same array goes to the
		// clear, hit and score managers.
		Texture2D[] numbers = Kit.Textures("num_", 10);
		GameObject ui = Kit.Obj("UISet");

		// Pause menu: only the buttons slide under MenuUI; the blind and the popups sit beside it.
		GameObject menu = Kit.Obj("MenuUI", ui);
		Texture2D pause = Kit.Tex("pause");
		// The visible pause image and the button that takes the press are separate objects with
		// the same place, size and depth; the button shows a blank texture and sends PauseGame to
		// MenuUI.
		Kit.Ui("BT_Pause", menu, 40, 40, 8, 60, 60, pause);
		Kit.Button("BT_PauseDummy", menu, 40, 40, 8, 60, 60, menu, "PauseGame").guiTexture.texture = Kit.Tex("blank");
		// Centred at x -80 and 100 wide, these span -130 to -30, left of the 0-800 layout;
		// m_v3MoveOffSet is 120 along x, and -80 + 120 = 40, the pause button's column.
		Kit.Button("BT_Option", menu, -80, 120, 8, 100, 50, menu, "BT_Option");
		Kit.Button("BT_ReStart", menu, -80, 190, 8, 100, 50, menu, "BT_ReStart");
		Kit.Button("BT_Quit", menu, -80, 260, 8, 100, 50, menu, "BT_Quit");
		// Depth 7 puts the blind under the menu buttons at 8 and the popups at 10 to 12; it hangs
		// from UISet, outside MenuUI's subtree.
		GameObject blind = Kit.Ui("PauseBlind", ui, 400, 240, 7, 800, 480, Kit.Tex("blind"));
		blind.AddComponent<CUIColor>();
		Kit.Hidden(blind);

		GameObject popup = Kit.Ui("PopUp", ui, 400, 240, 11, 400, 200, Kit.Tex("popup_bg"));
		Kit.Text("Text", popup);
		// BT_Accept carries an empty message; both popup buttons send to MenuUI, not to the popup.
		Kit.Button("BT_Accept", popup, 330, 290, 12, 100, 50, menu, "");
		Kit.Button("BT_Cancle", popup, 470, 290, 12, 100, 50, menu, "BT_PopUpCancle");
		Kit.Hidden(popup);

		GameObject option = Kit.Ui("PopUpOption", ui, 400, 240, 10, 400, 260, Kit.Tex("option_bg"));
		Kit.Ui("Label_BGM", option, 260, 190, 11, 100, 40);
		Kit.Ui("Label_Sound", option, 260, 260, 11, 100, 40);
		foreach (string name in new[] { "BGM_On", "BGM_Off", "Sound_On", "Sound_Off" })
		{
			// Position comes from the name: On at x 380, Off at 480, BGM on Label_BGM's row (y
			// 190), Sound on Label_Sound's (y 260); Sound_Off lands at (480, 260). The message is
			// the name.
			Kit.Button(name, option, name.EndsWith("On") ? 380 : 480, name.StartsWith("BGM") ? 190 : 260, 11, 80, 50, menu, name);
		}
		Kit.Button("BT_Close", option, 400, 330, 11, 100, 50, menu, "CloseOption");
		Kit.Hidden(option);

		CMenuUIManager mm = menu.AddComponent<CMenuUIManager>();
		mm.m_PauseBlind = blind;
		mm.m_PopUp = popup;
		mm.m_PopUpOption = option;
		mm.m_texPause = pause;
		mm.m_texResume = Kit.Tex("resume");
		mm.m_texOn = Kit.Tex("on");
		mm.m_texOff = Kit.Tex("off");
		mm.m_v3MoveOffSet = new Vector3(120, 0, 0);

		// Level-clear screen: every texture fades with a CUIColor; digit names carry their place.
		GameObject clear = Kit.Obj("ClearUI", ui);
		Fading(Kit.Ui("Clear_BG", clear, 400, 240, 6, 500, 400));
		// Gets the pause menu's PopUp rather than a popup of its own.
		CCleraUIManager cm = clear.AddComponent<CCleraUIManager>();
		cm.m_texNumber = numbers;
		cm.m_GameManager = manager;
		cm.m_PopUpUI = popup;
		// Level rows get 2 digits, counts 3 and the score 6, stacked at x 420 from y 80.
		cm.m_Level = Digits("ClearLevel", clear, 420, 80, 2);
		cm.m_Perfect = Digits("ClearPerfect", clear, 420, 130, 3);
		cm.m_Good = Digits("ClearGood", clear, 420, 170, 3);
		cm.m_Bad = Digits("ClearBad", clear, 420, 210, 3);
		cm.m_Fail = Digits("ClearFail", clear, 420, 250, 3);
		cm.m_Combo = Digits("ClearCombo", clear, 420, 290, 3);
		cm.m_Score = Digits("ClearScore", clear, 420, 340, 6);
		Fading(Kit.Button("BT_Next", clear, 320, 400, 6, 120, 50, clear, "NextLevel").gameObject);
		Fading(Kit.Button("BT_ClearQuit", clear, 480, 400, 6, 120, 50, clear, "BT_Quit").gameObject);
		// The recursive deactivation hides every child built above, so the clear screen starts
		// hidden with all its faders attached.
		Kit.Hidden(clear);

		// The stick (the knob carries CControllerUI) and the shoot button, hidden together at a level clear.
		GameObject pad = Kit.Obj("ControllerUI", ui);
		// Knob and background share the centre (100, 380), the knob at depth 4 over 3;
		// m_fMaxDistance 50 is less than the background's half width of 80.
		GameObject knob = Kit.Ui("Controller", pad, 100, 380, 4, 60, 60);
		CControllerUI stick = knob.AddComponent<CControllerUI>();
		stick.m_Character = character;
		stick.m_v3CenterPosition = new Vector3(100, 380, 4);
		stick.m_fMaxDistance = 50;
		// Kit.Button takes message, clicked, cancel: a touch sends ControllerTouch to the knob,
		// and both release and cancel send ControllerTouchEnd.
		Kit.Button("Controller_BG", pad, 100, 380, 3, 160, 160, knob, "ControllerTouchEnd", "ControllerTouch", "ControllerTouchEnd");
		// The same pattern on the manager: ReadyShoot on touch, StartShoot on release or cancel.
		Kit.Button("BT_Shoot", pad, 700, 380, 3, 120, 120, manager, "StartShoot", "ReadyShoot", "StartShoot");

		GameObject hit = Kit.Obj("HitUI", ui);
		GameObject hitImage = Fading(Kit.Ui("Hit", hit, 600, 270, 5, 100, 100));
		GameObject goalIn = Fading(Kit.Ui("GoalIn", hit, 400, 100, 5, 300, 100));
		GameObject combo = Kit.Obj("ComboUI", hit);
		Texture2D comboLabel = Kit.Tex("combo");
		Fading(Kit.Ui("Combo", combo, 400, 170, 5, 120, 40, comboLabel));
		// 40-wide slots centred 20 apart, so neighbouring combo digits overlap by 20.
		Fading(Kit.Ui("Combo_Left", combo, 380, 210, 5, 40, 50));
		Fading(Kit.Ui("Combo_Right", combo, 420, 210, 5, 40, 50));
		Fading(Kit.Ui("Combo_Center", combo, 400, 210, 5, 40, 50));
		// Hidden one by one, so HitUI itself stays active with its manager.
		Kit.Hidden(hitImage);
		Kit.Hidden(goalIn);
		Kit.Hidden(combo);
		CHitUIManager hm = hit.AddComponent<CHitUIManager>();
		hm.m_HitUI = hitImage;
		hm.m_GoalInUI = goalIn;
		hm.m_ComboUI = combo;
		// Orders: results PERFECT, GOOD, BAD, FAIL; countdown 3, 2, 1, GO; goal banners GOALIN,
		// TIME_PLUS, POINT_PLUS.
		hm.m_texHit = new[] { Kit.Tex("hit_PERFECT"), Kit.Tex("hit_GOOD"), Kit.Tex("hit_BAD"), Kit.Tex("hit_FAIL") };
		hm.m_texCount = new[] { Kit.Tex("count_3"), Kit.Tex("count_2"), Kit.Tex("count_1"), Kit.Tex("count_GO") };
		hm.m_texNumber = numbers;
		hm.m_texGoal = new[] { Kit.Tex("goal_GOALIN"), Kit.Tex("goal_TIME_PLUS"), Kit.Tex("goal_POINT_PLUS") };
		hm.m_texCombo = comboLabel;

		// HUD: level, goals / target and the six score digits.
		GameObject score = Kit.Obj("ScoreUI", ui);
		CScoreUIManager sm = score.AddComponent<CScoreUIManager>();
		sm.m_texNumber = numbers;
		// Unlike Digits, HUD digits start on num_0 at depth 2; 20 wide and 20 apart they touch,
		// the score running from x 670 to 770.
		System.Func<string, float, float, GameObject> digit = (name, x, y) => Kit.Ui(name, score, x, y, 2, 20, 30, numbers[0]);
		sm.m_Level_10 = digit("Level_10", 120, 30);
		sm.m_Level_1 = digit("Level_1", 140, 30);
		sm.m_LeftNumber_10 = digit("LeftNumber_10", 560, 30);
		sm.m_LeftNumber_1 = digit("LeftNumber_1", 580, 30);
		sm.m_RightNumber_10 = digit("RightNumber_10", 620, 30);
		sm.m_RightNumber_1 = digit("RightNumber_1", 640, 30);
		sm.m_Score_100000 = digit("Score_100000", 670, 70);
		sm.m_Score_10000 = digit("Score_10000", 690, 70);
		sm.m_Score_1000 = digit("Score_1000", 710, 70);
		sm.m_Score_100 = digit("Score_100", 730, 70);
		sm.m_Score_10 = digit("Score_10", 750, 70);
		sm.m_Score_1 = digit("Score_1", 770, 70);

		GameObject gauge = Kit.Obj("TimeGaugeUI", ui);
		CTImeGaugeUIManager gm = gauge.AddComponent<CTImeGaugeUIManager>();
		gm.m_GameManager = manager;
		gm.m_texTimeOver01 = Kit.Tex("time_01");
		gm.m_texTimeOver02 = Kit.Tex("time_02");
		gm.m_TimeOverUI = Kit.Ui("TimeIcon", gauge, 230, 30, 2, 30, 30, gm.m_texTimeOver01);
		gm.m_GaugeUI = Kit.Ui("Gauge", gauge, 400, 30, 2, 300, 16);
		// 240 high about y -120 spans -240 to 0, just above the top edge; TimeOver_Down about 600
		// spans 480 to 720, just below the bottom.
		gm.m_TimeOver_Up = Kit.Hidden(Kit.Ui("TimeOver_Up", gauge, 400, -120, 9, 800, 240));
		gm.m_TimeOver_Down = Kit.Hidden(Kit.Ui("TimeOver_Down", gauge, 400, 600, 9, 800, 240));

		CGameManager game = manager.AddComponent<CGameManager>();
		game.m_HitUI = hit;
		game.m_ScoreUI = score;
		game.m_TimeGaugeUI = gauge;
		game.m_ResultUI = clear;
		// The knob, not the ControllerUI container.
		game.m_ControllerUI = knob;
		game.m_Puck = puck;
		game.m_Character = character;
		game.m_Goalie = goalie;
		game.m_Machine_Left = left;
		game.m_Machine_RIght = right;
		game.m_PuckTarget = target;
		// Templates made by Effect, not objects placed in the scene.
		game.m_PuckTargetEnd = Effect("PuckTargetEnd");
		game.m_FrontShootPos = front;
		game.m_BackShootPos = back;
		game.m_ShootEffect = Effect("ShootEffect");

		CCharacterController cc = character.AddComponent<CCharacterController>();
		cc.m_szState = "IdleState";
		cc.m_GameManager = manager;
		cc.m_PuckTarget = target;

		CPuckContoroller pc = puck.AddComponent<CPuckContoroller>();
		pc.m_GameManager = manager;
		pc.m_texNormal = Kit.Tex("trail_normal");
		pc.m_texSpecial = Kit.Tex("trail_special");
		// Six trail colours in order: red, orange, yellow, green, blue, violet.
		pc.m_Color = new[] { new Color(1f, 0f, 0f), new Color(1f, 0.5f, 0f), new Color(1f, 1f, 0f), new Color(0f, 1f, 0f), new Color(0f, 0f, 1f), new Color(0.5f, 0f, 1f) };

		CCameraController cam = camera.AddComponent<CCameraController>();
		cam.m_Character = character;
		cam.m_Puck = puck;

		CInputManager im = input.AddComponent<CInputManager>();
		im.m_ControllerUI = knob;
		im.m_GameManager = manager;
	}

	/// <summary>Placeholder animation clips of 1 s, one state each under the clip's name.</summary>
	static void Clips(GameObject go, params string[] names)
	{
		Animation animation = go.AddComponent<Animation>();
		// Each clip lasts 1 s and is added under its own name, so state and clip names always
		// agree.
		foreach (string name in names) animation.AddClip(new AnimationClip(name, 1f), name);
	}

	static void Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		// The centre is local; for rink pieces left at the origin it is also their world position.
		box.center = center;
		box.size = size;
		box.isTrigger = trigger;
	}

	/// <summary>A pitching machine on the ice at the far end, facing the player, with its siren.</summary>
	static GameObject Machine(string name, float x)
	{
		GameObject machine = Kit.Obj(name);
		machine.transform.position = new Vector3(x, 0f, 40f);
		machine.transform.forward = -Vector3.forward;
		CMachineController mc = machine.AddComponent<CMachineController>();
		mc.m_Siren = Kit.Obj("Siren", machine);
		// The siren child is switched off as soon as it is made.
		mc.m_Siren.active = false;
		mc.m_fRotateSpeed = 180f;
		return machine;
	}

	/// <summary>A one-shot effect template: its clip plays when a copy is made, and COneShotEffect removes the copy after.</summary>
	static GameObject Effect(string name)
	{
		GameObject effect = EngineHost.CreateTemplate(name);
		Animation animation = effect.AddComponent<Animation>();
		// The clip is "fx_" plus the name, 0.5 s long, e.g. "fx_ShootEffect"; it is the default
		// clip and also a state under its own name.
		animation.clip = new AnimationClip("fx_" + name, 0.5f);
		animation.AddClip(animation.clip, animation.clip.name);
		effect.AddComponent<COneShotEffect>();
		return effect;
	}

	static GameObject Fading(GameObject go)
	{
		// Returns its argument so calls can nest.
		go.AddComponent<CUIColor>();
		return go;
	}

	/// <summary>A container of digit textures named by place: NAME_100, NAME_10, NAME_1.</summary>
	static GameObject Digits(string name, GameObject parent, float x, float y, int count)
	{
		GameObject row = Kit.Obj(name, parent);
		// place starts at 10^(count-1) and drops tenfold each step: count 3 gives 100, 10, 1;
		// count 6 starts at 100000.
		for (int i = 0, place = (int)System.Math.Pow(10, count - 1); i < count; ++i, place /= 10)
		{
			// No texture is passed, so each image gets a placeholder named after itself, e.g.
			// ClearScore_100000, 24 apart from x.
			Fading(Kit.Ui(name + "_" + place, row, x + 24 * i, y, 6, 20, 30));
		}
		return row;
	}
}
