/*
 * Runs one hockey shooting session as two nested state machines. Update steps m_eGameState through
 * loading, countdown, play, level score, time-over and result. While playing, GamePlayProcess
 * steps m_ePlayState through one pass: pick a target spot, fire the puck from alternating
 * machines, then follow the player. CalcShoot grades a swing and SuccessShoot fires the puck at
 * the goal and tells the goalie to save or miss; Goal and CalcScore then update goals, combo,
 * score and the level tally, and CalcScore returns to NONE for the next pass. Other objects are
 * driven through SendMessage, and game state, scores and time scale are static.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class CGameManager : MonoBehaviour {

	public GameObject m_HitUI;
	public GameObject m_ScoreUI;
	public GameObject m_TimeGaugeUI;
	public GameObject m_ResultUI;
	public GameObject m_ControllerUI;

	public GameObject m_Puck;
	public GameObject m_Character;
	public GameObject m_Goalie;

	public GameObject m_Machine_Left;
	public GameObject m_Machine_RIght;
	public GameObject m_PuckTarget;
	public GameObject m_PuckTargetEnd;

	public GameObject m_FrontShootPos;
	public GameObject m_BackShootPos;

	//스코어 이펙트
	public GameObject m_ShootEffect;
	public GameObject m_ExplosionEffect;
	
	GameObject	m_SoundManager;

	/// <summary>
	/// Static, so other scripts can read the session state without a reference to this component.
	/// </summary>
	public static eGAME_STATE m_eGameState;
	public static eGAME_STATE m_ePrevGameState;
	
	public static ePLAY_STATE m_ePlayState;
	
	bool m_isMachine_Left;
	bool m_isHitPuck;
	bool m_isGoalIn;
	bool m_isBackShoot;
	/// <summary>
	/// Set when the player gets within 4 units of the pass target; while set, END steers the puck
	/// toward the stick and CalcShoot grades swings. Cleared on each new pass, or once the puck is
	/// under 0.5 units ahead of the player in z.
	/// </summary>
	bool m_isFllowPlayer;
	bool m_isSpecialPuck;
	
	float m_fWaitPassTime;
	float m_fGameOverTime;
	/// <summary>
	/// Upper bound on how far a new pass target may be from the previous one; starts at
	/// PUCK_REGEN_DISTANCE_BASE and grows by 3 per cleared level, up to PUCK_REGEN_DISTANCE_MAX.
	/// </summary>
	float m_fPuckRegenDistance;

	// The total sum of scores so far
	public static int m_nTotalScore;

	// The scoreof the current pick
	public static int m_nScore;

	int m_nComboCount;
	int m_nComboRecord;

	// Hit time bonus (Time +)
	// Hit score bonus (Score +)
	int m_nGoalType;

	// By processing the current scene temporarily to pause the game speed change is the game speed
	public static float m_fTimeScale = 1.0f;
	/// <summary>
	/// m_fTimeScale is rebuilt from m_fGameSpeed at the end of every Update and is 0 in PAUSE, so
	/// the timers that multiply by it freeze.
	/// </summary>
	public static float m_fGameSpeed = 1.0f;
	
	/// <summary>
	/// Goals scored this level and goals needed to clear it, kept as bytes; the target is 10 +
	/// level/3.
	/// </summary>
	byte m_bGoal;
	byte m_bNoGoal;
	byte m_bTargetGoal;
	byte m_bLevel;

	/// <summary>
	/// Grade of the latest swing; SuccessShoot, Goal and CalcScore read it later, so they rely on
	/// it still holding CalcShoot's result.
	/// </summary>
	eSHOOT_LEVEL m_eCurShoot;
	// Results of each level
	Hashtable m_mapCurResult;
	// Results for all level
	ArrayList m_vecResult;
	
	// Initialization
	void Awake () {
		// Statics are reset here too, because Unity keeps static values across scene loads.
		m_eGameState = eGAME_STATE.LODING;
		m_ePrevGameState = eGAME_STATE.LODING;
		m_ePlayState = ePLAY_STATE.NONE;

		m_SoundManager = GameObject.Find("SoundManager");
		
		m_isMachine_Left = true;
		m_isHitPuck = false;
		m_isGoalIn = false;
		m_isBackShoot = false;
		m_isFllowPlayer = false;
		m_isSpecialPuck = false;

		m_fWaitPassTime = 0.0f;
		m_fGameOverTime = 0.0f;
		m_fPuckRegenDistance = Define.PUCK_REGEN_DISTANCE_BASE;

		m_nTotalScore = 0;
		m_nScore = 0;

		m_nComboCount = 0;
		m_nComboRecord = 0;
		m_nGoalType = Define.GOALIN;
		
		m_bGoal = 0;
		m_bNoGoal = 0;
		// The first level needs 10 goals; NextLevel recomputes this for later levels.
		m_bTargetGoal = 10;
		m_bLevel = 1;
		m_eCurShoot = eSHOOT_LEVEL.PERFECT;
		m_vecResult = new ArrayList ();
	}
	
	/// <summary>
	/// Ads stay hidden during play and are enabled again only on the level result screen; the score
	/// display starts at 0 of 10.
	/// </summary>
	void Start () {
		CADMobManager.DisableAds ();
		m_ScoreUI.SendMessage ("LeftNumber", (int)m_bGoal);
		m_ScoreUI.SendMessage ("RightNumber", (int)m_bTargetGoal);
	}
	
	void Update () {
		switch (m_eGameState) {
		case eGAME_STATE.LODING:
			{
				// LODING lasts a single frame, so the BGM and opening voice start once; OPENING
				// then idles until the Invoke moves to COUNT two seconds later.
				m_eGameState = eGAME_STATE.OPENING;
				if(m_SoundManager != null)
				{
					m_SoundManager.GetComponent<CSoundManager> ().PlayBGM (Define.BGM_PLAY);
					m_SoundManager.GetComponent<CSoundManager> ().PlaySound (Define.MENT_GAMEON);
				}
				Invoke("CountDown", 2.0f);
			}
			break;
		case eGAME_STATE.OPENING:
			{
			}
			break;
		case eGAME_STATE.COUNT:
			{
				// Each COUNT frame starts a fresh PERFECT/GOOD/BAD/FAIL tally and appends it to
				// m_vecResult for Result to total; m_mapCurResult is the last one appended.
				// Nothing in this case leaves COUNT.
				m_mapCurResult = new Hashtable ();
				m_mapCurResult.Add(eSHOOT_LEVEL.PERFECT, 0);
				m_mapCurResult.Add(eSHOOT_LEVEL.GOOD, 0);
				m_mapCurResult.Add(eSHOOT_LEVEL.BAD, 0);
				m_mapCurResult.Add(eSHOOT_LEVEL.FAIL, 0);
				m_vecResult.Add(m_mapCurResult);

				m_ScoreUI.SendMessage("SetLevel", m_bLevel);
				m_HitUI.SendMessage("ShowCountUI");
			}
			break;
		case eGAME_STATE.PLAY:
			{
				GamePlayProcess ();
			}
			break;
		case eGAME_STATE.PAUSE:
			{
			}
			break;
		case eGAME_STATE.SCORE:
			{
			}
			break;
		case eGAME_STATE.TIMEOVER:
			{
				// Scaled time, so a pause delays the switch; Result sets GO_RESULT, which keeps it
				// from running twice.
				m_fGameOverTime += Time.deltaTime * m_fTimeScale;

				if(m_fGameOverTime > Define.TIME_OVER_WAIT)
				{
					Result ();
				}
			}
			break;
		case eGAME_STATE.GO_RESULT:
			{
			}
			break;
		}

		// Computed after the state step, so entering or leaving PAUSE affects the timers from the
		// next frame on.
		m_fTimeScale = m_eGameState == eGAME_STATE.PAUSE ? 0.0f : m_fGameSpeed;
	}
	
	/// <summary>
	/// Runs one step of the pass cycle per PLAY frame: NONE, SHOW_PASS_POINT, WAIT_PASS, PASS, END.
	/// CalcScore sets NONE again after each shot. After the switch, it always points the player's
	/// arrow and gives the goalie the player position.
	/// </summary>
	void GamePlayProcess()
	{
		// Always true, so the XOR below switches the firing machine on every pass.
		bool bFlip = true;
		
		switch (m_ePlayState) 
		{
		case ePLAY_STATE.NONE:
			{
				// Level cleared: score camera, hide controls and target, show this level's tally,
				// bank m_nScore into m_nTotalScore, widen the target range by 3 and show ads. The
				// play state still advances, but GamePlayProcess only runs in PLAY and NextLevel
				// resets it to NONE.
				if(m_bGoal >= m_bTargetGoal)
				{
					m_eGameState = eGAME_STATE.SCORE;
					CCameraController.m_eCameraState = eCAMERA_STATE.SCORE;
					CCameraController.m_fTime = 0.0f;
					
					m_ControllerUI.SendMessage("HideController");
					m_PuckTarget.SetActiveRecursively(false);
					
					m_ResultUI.SetActiveRecursively(true);
					m_ResultUI.SendMessage("SetLevel",(int)m_bLevel);
					m_ResultUI.SendMessage("SetPerfect",(int)m_mapCurResult[eSHOOT_LEVEL.PERFECT]);
					m_ResultUI.SendMessage("SetGood",(int)m_mapCurResult[eSHOOT_LEVEL.GOOD]);
					m_ResultUI.SendMessage("SetBad",(int)m_mapCurResult[eSHOOT_LEVEL.BAD]);
					m_ResultUI.SendMessage("SetFail",(int)m_mapCurResult[eSHOOT_LEVEL.FAIL]);
					m_ResultUI.SendMessage("SetCombo",m_nComboRecord);
					m_ResultUI.SendMessage("SetScore",m_nScore);
					m_ResultUI.SendMessage("FadeInUI");
					
					m_Character.SendMessage("ChangeState","ResultState");
					
					m_nTotalScore += m_nScore;
					m_nScore = 0;
					
					m_fPuckRegenDistance += 3.0f;
					if(m_fPuckRegenDistance > Define.PUCK_REGEN_DISTANCE_MAX)
						m_fPuckRegenDistance = Define.PUCK_REGEN_DISTANCE_MAX;

					CADMobManager.EnableAds ();
				}
				
				m_ePlayState = ePLAY_STATE.SHOW_PASS_POINT;
				m_isHitPuck = false;
			}
			break;
		case ePLAY_STATE.SHOW_PASS_POINT:
			{
				// Rejection sampling: draws points in x [-19, 19], z [2, 22] until the distance to
				// the previous target lies between PUCK_REGEN_DISTANCE_MIN and
				// m_fPuckRegenDistance. For example, with the old target at (0, 0, 10) and a range
				// of 10, the point (12, 0, 15) is 13 away and is drawn again.
				Vector3 v3TargetPos = new Vector3(Random.Range(-19.0f,19.0f), 0.0f, Random.Range(2.0f,22.0f));
				float fDistance = Vector3.Distance(v3TargetPos,m_PuckTarget.transform.position);
				while(fDistance > m_fPuckRegenDistance || fDistance < Define.PUCK_REGEN_DISTANCE_MIN)
				{
					v3TargetPos = new Vector3(Random.Range(-19.0f,19.0f), 0.0f, Random.Range(2.0f,22.0f));
					fDistance = Vector3.Distance(v3TargetPos,m_PuckTarget.transform.position);
				}
				m_PuckTarget.SetActiveRecursively(true);
				m_PuckTarget.transform.position = v3TargetPos;
			
				// A special puck is twice as likely while the time gauge is below 0.3.
				float fChance = m_TimeGaugeUI.GetComponent<CTImeGaugeUIManager> ().m_fCurGauge < 0.3f ? Define.CHANCE_SPECIAL_PUCK * 2.0f : Define.CHANCE_SPECIAL_PUCK;
				m_isSpecialPuck = Random.Range (0.0f, 1.0f) < fChance ? true : false;
				m_Puck.SendMessage ("SetPuckEffect", m_isSpecialPuck);
				
				if(m_isMachine_Left)
				{
					// The puck is reset 0.0575 above the firing machine, which is aimed at the
					// target; the other machine is switched off.
					m_Puck.SendMessage("PuckReset",(m_Machine_Left.transform.position + Vector3.up * 0.0575f));
					m_Machine_Left.SendMessage("On", v3TargetPos);
					m_Machine_RIght.SendMessage("Off");
				}
				else
				{
					m_Puck.SendMessage("PuckReset",(m_Machine_RIght.transform.position + Vector3.up * 0.0575f));
					m_Machine_Left.SendMessage("Off");
					m_Machine_RIght.SendMessage("On", v3TargetPos);
				}
				
				// The pass waits a random 3 to 5 seconds unless the player comes close first.
				m_fWaitPassTime = UnityEngine.Random.Range(3.0f, 5.0f);
				
				m_isMachine_Left ^= bFlip;
				m_isFllowPlayer = false;
				m_ePlayState = ePLAY_STATE.WAIT_PASS;

				// Plays the target's light clip backwards from its end over the whole wait. For
				// example, a 1 s clip with a 4 s wait gets speed -0.25, so it reaches the start as
				// the pass fires.
				m_PuckTarget.animation["fx_tuto_iight"].speed = -m_PuckTarget.animation["fx_tuto_iight"].length / m_fWaitPassTime;
				m_PuckTarget.animation["fx_tuto_iight"].time = m_PuckTarget.animation["fx_tuto_iight"].length;
				m_PuckTarget.animation.Play("fx_tuto_iight");

			}
			break;
		case ePLAY_STATE.WAIT_PASS:
			{
				// 패스 이펙트를 보여주면 5초정도 대기하고 있다가 패스
				// 5초 안에 플레이어가 패스 위치에 근접하면 플레이어를 따라 간다.
				if(Vector3.Distance(m_Character.transform.position, m_PuckTarget.transform.position) < 4.0f)
				{
					// Zeroing the timer makes the subtraction below go negative in this same
					// frame, so the pass fires at once.
					m_isFllowPlayer = true;
					// 바로 패스 해줌
					m_fWaitPassTime = 0.0f;
				}

				// 패스
				m_fWaitPassTime -= Time.deltaTime * m_fTimeScale;
				if(m_fWaitPassTime < 0.0f)
				{
					m_ePlayState = ePLAY_STATE.PASS;
				}
			}
			break;
		case ePLAY_STATE.PASS:
			{
				Vector3 v3Dir = m_PuckTarget.transform.position - m_Puck.transform.position;
				v3Dir.y = 0.0f;
				// Flat direction with speed PUCK_PASS_SPEED + 0.4 × distance + 2 × level; a target
				// 10 units away at level 2 adds 4 + 4.
				v3Dir = v3Dir.normalized * (Define.PUCK_PASS_SPEED + v3Dir.magnitude * 0.4f + m_bLevel * 2.0f);
				
				m_Puck.SendMessage("PassToPlayer",v3Dir);
				
				// An end effect is left at the spot; hiding the target also sends the player's
				// arrow back to its default point.
				Instantiate(m_PuckTargetEnd, m_PuckTarget.transform.position, Quaternion.identity);
				
				m_PuckTarget.SetActiveRecursively(false);
				
				m_isBackShoot = false;
				
				m_ePlayState = ePLAY_STATE.END;
			}
			break;
		case ePLAY_STATE.END:
			{
				// Following stops once the puck is less than 0.5 units ahead of the player in z.
				if((m_Puck.transform.position - m_Character.transform.position).z < 0.5f)
				{
					m_isFllowPlayer = false;
				}
				
				if(m_isFllowPlayer)
				{
					Vector3 v3Pos = m_isBackShoot ?  m_BackShootPos.transform.localPosition : m_FrontShootPos.transform.localPosition;
					float fDistance = Vector3.Distance(m_Puck.transform.position, m_Character.transform.position);
					
					Vector3 v3ShootPos = m_Character.transform.position + v3Pos;
					Vector3 v3NextmDir = (v3ShootPos - m_Puck.transform.position).normalized;
					// Pulls the puck toward the front or back stick point only when that point
					// lies toward negative z from the puck and the puck is over 1 unit from the
					// player.
					if(v3NextmDir.z < 0.0f && fDistance > 1.0f)
					{
						m_Puck.SendMessage("PrevShoot", v3NextmDir);
					}
				}
			}
			break;
		}
		
		// 플레이어 화살표
		// Default position ( no pins appeared )
		Vector3 v3Arrow = m_PuckTarget.active ? m_PuckTarget.transform.position : new Vector3(0.0345f, 2.0f, 49.2f);
		m_Character.SendMessage ("ArrowLookAt", v3Arrow);

		m_Goalie.SendMessage ("SetPlayerPosition", m_Character.transform.position);
	}
	
	/// <summary>
	/// Picks the swing side. With the puck at rest, it compares the player's x to the target's x;
	/// otherwise it reuses m_isBackShoot, which PASS clears. Ignored outside PLAY.
	/// </summary>
	void ReadyShoot()
	{
		if (m_Character != null) 
		{
			if (m_eGameState == eGAME_STATE.PLAY) 
			{
				bool bFlip = false;
				
				if (m_Puck.rigidbody.velocity.magnitude <= 0.0f) {
					bFlip = m_Character.transform.position.x > m_PuckTarget.transform.position.x ? true : false;
				} else {
					bFlip = m_isBackShoot;
				}
				
				m_Character.SendMessage ("ReadyShoot", bFlip);
			}
		}
	}
	
	/// <summary>
	/// Starts only the swing animation and sound; CalcShoot grades the hit separately.
	/// </summary>
	void StartShoot()
	{
		if(m_Character != null)
		{
			if(m_eGameState == eGAME_STATE.PLAY)
			{
				m_Character.SendMessage("Shoot");

				if(m_SoundManager != null)
				{
					m_SoundManager.GetComponent<CSoundManager> ().PlaySound (Define.SOUND_SWING, 0.0f, 0.0f, 0.5f);
				}
			}
		}
	}
	
	/// <summary>
	/// Grades a swing by the time the puck needs to reach the stick point: distance / puck speed,
	/// doubled when that point is over 2 units ahead of the puck in z. Under 0.1 s is PERFECT,
	/// under 0.2 GOOD, under 0.3 BAD, else FAIL; for example, 1.5 units at 10 units/s is 0.15 s,
	/// GOOD. Swings are ignored unless the puck follows the player.
	/// </summary>
	public void CalcShoot()
	{
		if (!m_isFllowPlayer) {
			return;
		}
		Vector3 v3Pos = m_Character.GetComponent<CCharacterController> ().m_isBackShoot ? m_BackShootPos.transform.localPosition : m_FrontShootPos.transform.localPosition;
		v3Pos += m_Character.transform.position;
		Vector3 v3PuckPos = m_Puck.transform.position;
		float fDistance = Vector3.Distance (v3Pos, v3PuckPos);
		
		// A stopped puck gives an infinite or NaN time, and both fall through to FAIL.
		float fTime = fDistance / m_Puck.rigidbody.velocity.magnitude;
		
		Debug.Log ("fDistance : " + fDistance + " / fTime : " + fTime);
		if ((v3Pos - v3PuckPos).z > 2.0f) 
		{
			fTime *= 2.0f;
		}
		
		if (fTime < 0.1f) {
			m_eCurShoot = eSHOOT_LEVEL.PERFECT;
		} else if (fTime < 0.2f) {
			m_eCurShoot = eSHOOT_LEVEL.GOOD;
		} else if (fTime < 0.3f) {
			m_eCurShoot = eSHOOT_LEVEL.BAD;
		} else {
			m_eCurShoot = eSHOOT_LEVEL.FAIL;
		}
		
		// Any grade but FAIL is a hit. Restarting by name cancels a shot still waiting from an
		// earlier swing. A FAIL leaves m_isHitPuck false, so CalcScore records FAIL.
		if ((int)m_eCurShoot < (int)eSHOOT_LEVEL.FAIL) {
			
			m_isHitPuck = true;
			
			StopCoroutine("SuccessShoot");
			StartCoroutine("SuccessShoot");

			if(m_SoundManager != null)
			{
				m_SoundManager.GetComponent<CSoundManager> ().PlaySound (Define.SOUND_SHOOT, 0.1f);
			}
		}
	}
	
	/// <summary>
	/// Waits until the puck would reach the stick point: 0 s if the stick point is ahead of the
	/// puck in z, otherwise at most 0.2 s. It then decides whether the goalie saves, picks a goal
	/// spot, moves the puck onto the stick point, fires it and sends the goalie its dive.
	/// </summary>
	System.Collections.IEnumerator SuccessShoot()
	{
		Vector3 v3Pos = m_Character.GetComponent<CCharacterController> ().m_isBackShoot ? m_BackShootPos.transform.localPosition : m_FrontShootPos.transform.localPosition;
		v3Pos += m_Character.transform.position;
		Vector3 v3PuckPos = m_Puck.transform.position;
		float fDistance = Vector3.Distance (v3Pos, m_Puck.transform.position);
		float fTime = fDistance / m_Puck.rigidbody.velocity.magnitude;

		if ((v3Pos - v3PuckPos).z > 0.0f) {
			fTime = 0;
		} else if (fTime > 0.2f) {
			fTime = 0.2f;
		}

		yield return new WaitForSeconds(fTime);

		bool bIsDefence = false;

		// Saves get likelier with level: level / 50, e.g. 0.1 at level 5, is taken off the success
		// threshold. PERFECT is never saved, and FAIL has no case, so it stays unsaved.
		float fChanceOffset = m_bLevel / 50.0f;
		switch(m_eCurShoot)
		{
		case eSHOOT_LEVEL.PERFECT:
			bIsDefence = false;
			break;
		case eSHOOT_LEVEL.GOOD:
			bIsDefence = Random.Range(0.0f,1.0f) > Define.CHANCE_GOOD - fChanceOffset ? true : false;
			break;
		case eSHOOT_LEVEL.BAD:
			bIsDefence = Random.Range(0.0f,1.0f) > Define.CHANCE_BAD - fChanceOffset ? true : false;
			break;
		}
		
		// Each digit is 1 or 2, since Unity's integer Random.Range excludes the upper bound,
		// giving 11, 12, 21 or 22. An unsaved shot with tens digit 2 moves by 10 down or up, by
		// which side of x = 0 the player is on. Shot speed is PUCK_SHOOT_SPEED plus the distance
		// to the spot.
		eSHOOT_DIRECTION eDir = (eSHOOT_DIRECTION)(Random.Range(1,3) * 10 + Random.Range(1,3));
		if(!bIsDefence)
		{
			if((int)eDir / 10 == 2)// middle
			{
				eDir = m_Character.transform.position.x > 0.0f ? eDir-10 : eDir+10;
			}
		}
		Vector3 v3Target = GetDirection(eDir);
		Vector3 v3Dir = v3Target - v3Pos;
		Vector3 v3Velocity = v3Dir.normalized * (Define.PUCK_SHOOT_SPEED + v3Dir.magnitude);
		
		// Sets world gravity for every rigidbody, and it stays set after the shot.
		Physics.gravity = new Vector3(0,-0.1f,0);

		m_Puck.transform.position = v3Pos;
		m_Puck.SendMessage("Shoot", v3Velocity);
		
		// On a save, the goalie dives to the shot's spot with a solid collider. Otherwise it dives
		// elsewhere and its collider becomes a trigger, so the puck passes through.
		eSHOOT_DIRECTION eGoalieDir = bIsDefence ? eDir : CalcGoalieDefenceDirection(eDir);
		m_Goalie.collider.isTrigger = !bIsDefence;
		m_Goalie.SendMessage("SetDefenceDirection", eGoalieDir);
		m_Goalie.SendMessage ("ChangeState", "DefenceState");
		
		// 이펙트
		GameObject obj = (GameObject)Instantiate (m_ShootEffect, v3Pos + Vector3.up * 0.5f, Quaternion.identity);
		// The effect turns to face the camera and is then tilted to -60 degrees around x, with no
		// roll.
		obj.transform.LookAt (Camera.main.transform.position);
		obj.transform.eulerAngles = new Vector3(-60,obj.transform.eulerAngles.y,0);
		
		m_HitUI.SendMessage("ShowHitUI", m_eCurShoot);
	}
	
	/// <summary>
	/// Draws each digit again until it differs from the original; with draws of 1 or 2, a 1 becomes
	/// 2 and a 2 becomes 1, so 12 becomes 21. A digit outside 1..2 is replaced on the first draw.
	/// </summary>
	eSHOOT_DIRECTION CalcGoalieDefenceDirection(eSHOOT_DIRECTION eDir)
	{
		// 방어할 방향의 설정 같은 방향이나오면 다시 계산한다.
		int nVerticalDirection = (int)eDir % 10;
		int nHorizontalDirection = (int)eDir / 10;
		
		int nVerticalSaveDirection = nVerticalDirection;
		int nHorizontalSaveDirection = nHorizontalDirection;
		for(; nVerticalDirection == nVerticalSaveDirection; nVerticalDirection = Random.Range(1,3))
		{}
		
		for(; nHorizontalDirection == nHorizontalSaveDirection; nHorizontalDirection = Random.Range(1,3))
		{}
		
		eSHOOT_DIRECTION eSaveDir = (eSHOOT_DIRECTION)(nHorizontalDirection * 10 + nVerticalDirection);
		return eSaveDir;
	}
	
	/// <summary>
	/// Any value not listed returns Vector3.zero.
	/// </summary>
	Vector3 GetDirection(eSHOOT_DIRECTION eDir)
	{
		Vector3 v3Dir = Vector3.zero;
		switch(eDir)
		{
		case eSHOOT_DIRECTION.LEFT_UP:		v3Dir = Define.GOAL_LEFTUP;		break;
		case eSHOOT_DIRECTION.LEFT:			v3Dir = Define.GOAL_LEFT;		break;
		case eSHOOT_DIRECTION.LEFT_DOWN:	v3Dir = Define.GOAL_LEFTDOWN;	break;
		
		case eSHOOT_DIRECTION.CENTER_UP:	v3Dir = Define.GOAL_CENTERUP;	break;
		case eSHOOT_DIRECTION.CENTER:		v3Dir = Define.GOAL_CENTER;		break;
		case eSHOOT_DIRECTION.CENTER_DOWN:	v3Dir = Define.GOAL_CENTERDOWN;	break;
		
		case eSHOOT_DIRECTION.RIGHT_UP:		v3Dir = Define.GOAL_RIGHTUP;	break;
		case eSHOOT_DIRECTION.RIGHT:		v3Dir = Define.GOAL_RIGHT;		break;
		case eSHOOT_DIRECTION.RIGHT_DOWN:	v3Dir = Define.GOAL_RIGHTDOWN;	break;
		}
		return v3Dir;
	}
	
	/// <summary>
	/// m_isGoalIn makes a shot count once, until CalcScore clears it. A special puck's bonus
	/// follows the gauge: below 0.3 gives TIME_PLUS, above 0.6 POINT_PLUS, between them a random
	/// pick. The time bonus is 0.15, 0.1 or 0.05 by grade, tripled for TIME_PLUS, e.g. 0.45 for a
	/// PERFECT.
	/// </summary>
	void Goal()
	{
		if (m_isGoalIn) {
			return;
		}

		m_isGoalIn = true;
		m_bGoal++;
		m_ScoreUI.SendMessage ("LeftNumber", (int)m_bGoal);
		m_ScoreUI.SendMessage ("RightNumber", (int)m_bTargetGoal);

		if (m_isSpecialPuck) {
			if(m_TimeGaugeUI.GetComponent<CTImeGaugeUIManager>().m_fCurGauge < 0.3f)
			{
				m_nGoalType = Define.TIME_PLUS;
			}
			else if(m_TimeGaugeUI.GetComponent<CTImeGaugeUIManager>().m_fCurGauge > 0.6f)
			{
				m_nGoalType = Define.POINT_PLUS;
			}
			else
			{
				m_nGoalType = Random.Range(Define.TIME_PLUS, Define.POINT_PLUS);
			}
		}
		else
			m_nGoalType = Define.GOALIN;

		m_HitUI.SendMessage ("ShowGoalInUI", m_nGoalType);

		float fTimeWeight = 0.0f;
		switch(m_eCurShoot)
		{
		case eSHOOT_LEVEL.PERFECT:
			fTimeWeight = 0.15f;
			break;
		case eSHOOT_LEVEL.GOOD:
			fTimeWeight = 0.1f;
			break;
		case eSHOOT_LEVEL.BAD:
			fTimeWeight = 0.05f;
			break;
		}

		if (m_nGoalType == Define.TIME_PLUS) {
			fTimeWeight *= 3;
		}

		m_TimeGaugeUI.SendMessage ("TimeBonus", fTimeWeight);

		if (m_SoundManager != null) {

			// Uses the combo count from before CalcScore raises it: 0 picks by grade, 1 to 4 play
			// the matching combo line, and longer streaks get a random one.
			byte bMent = Define.MENT_BADGOAL;

			if(m_nComboCount == 0)
			{
				switch(m_eCurShoot)
				{
				case eSHOOT_LEVEL.PERFECT:
					bMent = Define.MENT_PERFECTGOAL;
					break;
				case eSHOOT_LEVEL.GOOD:
					bMent = Define.MENT_GOODGOAL;
					break;
				case eSHOOT_LEVEL.BAD:
					bMent = Define.MENT_BADGOAL;
					break;
				}
			}
			else if(m_nComboCount == 1)
			{
				bMent = Define.MENT_COMBO_02;
			}
			else if(m_nComboCount == 2)
			{
				bMent = Define.MENT_COMBO_03;
			}
			else if(m_nComboCount == 3)
			{
				bMent = Define.MENT_COMBO_04;
			}
			else if(m_nComboCount == 4)
			{
				bMent = Define.MENT_COMBO_05;
			}
			else
			{
				bMent = (byte)Random.Range(Define.MENT_COMBO_02,Define.MENT_COMBO_05);
			}

			m_SoundManager.GetComponent<CSoundManager> ().PlaySound (bMent);
		}
	}
	
	/// <summary>
	/// A miss records FAIL and breaks the combo. A hit adds SCORE_HIT; with a goal, it also adds
	/// the grade score times the new combo count, tripled for POINT_PLUS from Goal, so a third
	/// straight goal adds 3 × score. A hit with no goal breaks the combo. Setting NONE starts the
	/// next pass.
	/// </summary>
	void CalcScore()
	{
		if(!m_isHitPuck)
		{
			m_eCurShoot = eSHOOT_LEVEL.FAIL;
			
			if(m_nComboCount > m_nComboRecord)
			{
				m_nComboRecord = m_nComboCount;
			}
			m_nComboCount = 0;
			
			m_HitUI.SendMessage ("HideComboUI", m_nComboCount);
		}
		else
		{
			int nscore = 0;
			switch(m_eCurShoot)
			{
			case eSHOOT_LEVEL.PERFECT:
				nscore = Define.SCORE_PERFECT;
				break;
			case eSHOOT_LEVEL.GOOD:
				nscore = Define.SCORE_GOOD;
				break;
			case eSHOOT_LEVEL.BAD:
				nscore = Define.SCORE_BAD;
				break;
			}
			
			// Hit score bonus
			if (m_nGoalType == Define.POINT_PLUS) {
				nscore *= 3;
			}
			
			m_nScore += Define.SCORE_HIT;
			
			if(m_isGoalIn)
			{
				m_nScore += nscore * ++m_nComboCount;
				if(m_nComboCount > m_nComboRecord)
					m_nComboRecord = m_nComboCount;
				
				m_isGoalIn = false;
				
				if(m_nComboCount > 1)
				{
					m_HitUI.SendMessage ("ShowComboUI", m_nComboCount);
				}
			}
			else
			{
				if(m_nComboCount > m_nComboRecord)
				{
					m_nComboRecord = m_nComboCount;
				}
				
				m_nComboCount = 0;
				
				m_HitUI.SendMessage ("HideComboUI", m_nComboCount);
			}
		}
		
		// Hashtable holds boxed values, so the count is unboxed, increased and stored back.
		m_mapCurResult[m_eCurShoot] = (int)m_mapCurResult[m_eCurShoot] + 1;
		
		m_ePlayState = ePLAY_STATE.NONE;
	}
	
	/// <summary>
	/// Target goals become 10 + level/3 (level 2 gives 10, level 3 gives 11). The time limit is
	/// TIME_LIMITE minus 3 s per level after the first, floored at TIME_LIMITE_MINIMUM, so level 3
	/// gets TIME_LIMITE − 6. Back in COUNT, Update appends a fresh tally.
	/// </summary>
	void NextLevel()
	{
		m_bLevel++;
		m_bGoal = 0;
		m_bTargetGoal = (byte)(10 + (m_bLevel/3));
		
		m_eGameState = eGAME_STATE.COUNT;
		m_ePlayState = ePLAY_STATE.NONE;
		
		CCameraController.m_eCameraState = eCAMERA_STATE.PLAY;
		CCameraController.m_fTime = 0.0f;
		
		m_ControllerUI.SetActiveRecursively(true);
		m_ControllerUI.SendMessage("ShowController");
		
		m_ResultUI.SendMessage("FadeOutUI");
		float fLimitTime = Define.TIME_LIMITE - ((m_bLevel - 1) * 3.0f);
		m_TimeGaugeUI.SendMessage("ResetTime", fLimitTime < Define.TIME_LIMITE_MINIMUM ? Define.TIME_LIMITE_MINIMUM : fLimitTime);

		m_Character.SendMessage("ChangeState","IdleState");

		m_ScoreUI.SendMessage ("LeftNumber", (int)m_bGoal);
		m_ScoreUI.SendMessage ("RightNumber", (int)m_bTargetGoal);
		CADMobManager.DisableAds ();
	}
	
	/// <summary>
	/// In TIMEOVER, Update waits TIME_OVER_WAIT scaled seconds before calling Result.
	/// </summary>
	void TimeOver()
	{
		m_eGameState = eGAME_STATE.TIMEOVER;

		if(m_SoundManager != null)
		{
			m_SoundManager.GetComponent<CSoundManager> ().PlaySound (Define.SOUND_TIME_OVER);
			m_SoundManager.GetComponent<CSoundManager> ().PlaySound (Define.MENT_GAMEOVER, 0.0f, 1.5f);
		}
	}
	
	void PuckCollision(Vector3 v3Pos)
	{
	}
	
	/// <summary>
	/// Sums the tallies of every level and passes them to the result screen's statics, with the
	/// best combo, the total score (banked plus this level's) and the level. It then loads
	/// ResultScene asynchronously through the loading UI.
	/// </summary>
	void Result()
	{
		int nPerfect = 0;
		int nGood = 0;
		int nBad = 0;
		int nFail = 0;
		foreach(Hashtable mapResult in m_vecResult)
		{
			nPerfect += (int)mapResult[eSHOOT_LEVEL.PERFECT];
			nGood += (int)mapResult[eSHOOT_LEVEL.GOOD];
			nBad += (int)mapResult[eSHOOT_LEVEL.BAD];
			nFail += (int)mapResult[eSHOOT_LEVEL.FAIL];
		}
		
		CResultUIManager.m_nPerfect = nPerfect;
		CResultUIManager.m_nGood = nGood;
		CResultUIManager.m_nBad = nBad;
		CResultUIManager.m_nFail = nFail;
		CResultUIManager.m_nCombo = m_nComboRecord;
		CResultUIManager.m_nTotalScore = m_nTotalScore + m_nScore;
		CResultUIManager.m_nTotalLevel = m_bLevel;
		
		CLodingUIManager.LodingProcess (Application.LoadLevelAsync ("ResultScene"));
		
		// GO_RESULT keeps Update from calling Result again.
		m_eGameState = eGAME_STATE.GO_RESULT;
	}
	
	void CountDown()
	{
		m_eGameState = eGAME_STATE.COUNT;
	}
}
