/*
 * Drives the skater as a state machine whose current state is the coroutine name held in
 * m_szState. MainLoop starts the coroutine of that name, waits for it to end, and then starts
 * whichever name that state set before ending; a state notices outside changes by checking
 * m_szState each frame. StartMove and StopMove only set the wished direction and the move flag,
 * which the states read. ReadyShoot and Shoot stop all coroutines and restart MainLoop so the
 * wind-up or shot begins at once. Update pulls the position back inside m_MoveRect every frame.
 */
using UnityEngine;
using System.Collections;

class CCharacterController : MonoBehaviour
{
	/// <summary>
	/// Must equal the name of one of the state coroutines below, because MainLoop starts it by
	/// name.
	/// </summary>
	public	string m_szState = string.Empty;
	public  GameObject m_GameManager; 
	public  GameObject m_PuckTarget;
	public	bool	   m_isBackShoot;
	private	GameObject m_Arrow;
	/// <summary>
	/// Heading the skater moves along; states copy the wished direction into it only when changing
	/// state, so it can lag behind m_v3TargetDir.
	/// </summary>
	private	Vector3	m_v3PrevDir;
	private	Vector3	m_v3TargetDir;
	private	Vector3	m_v3PrevPos;
	private	Rect	m_MoveRect;

	private	bool	m_isMove;
	private	bool	m_isRotationDirClock;
	private float	m_fSpeed;


	void Awake()
	{
		m_Arrow = GameObject.Find("arrow");
		m_v3PrevDir = new Vector3();
		m_v3TargetDir = new Vector3();
		m_v3PrevPos = new Vector3();
		// The rect's y stands for world z, so x is kept within -22..22 and z within -8..40.
		m_MoveRect = new Rect(-22.0f, -8.0f, 44.0f, 48.0f);

		m_isMove = false;
		m_isRotationDirClock = false;
		m_fSpeed = 0.0f;
	}
	void Start()
	{
		StartCoroutine(MainLoop());
	}

	// Update is called once per frame
	void Update()
	{
		CheckMoveRect();
	}

	public Vector3 GetMoveDirection()
	{
		return m_v3PrevDir.normalized * m_fSpeed;
	}

	public void StartMove(Vector3 v3Dir)
	{
		if (m_szState == "ReadyShootState" ||
			m_szState == "ShootState") return;

		// Input y maps to negative world z, so (1, 0.5) becomes (1, 0, -0.5).
		m_v3TargetDir = new Vector3(v3Dir.x, 0.0f, -v3Dir.y);
		m_isMove = true;
	}

	public	void	StopMove()
	{
		if (m_isMove)
		{
			m_v3TargetDir = Vector3.zero;
			m_isMove = false;
			// A wind-up or shot under way is kept; only the move stops.
			if (m_szState != "ReadyShootState" && m_szState != "ShootState") m_szState = "BreakState";
		}
	}

	void	ReadyShoot(bool isBackShoot)
	{
		if (m_szState == "ReadyShootState" || 
			m_szState == "ShootState") return;
		m_szState = "ReadyShootState";

		// The glide during the wind-up continues along the current facing rather than the old
		// heading.
		m_v3PrevDir = transform.forward;
		// The backhand flag picks the backhand animations for this wind-up and its shot.
		m_isBackShoot = isBackShoot;

		// Stopping every coroutine cuts off the running state at once instead of waiting for it to
		// notice the new name.
		StopAllCoroutines();
		StartCoroutine(MainLoop());
	}

	void	Shoot()
	{
		if (m_szState != "ShootState")
		{
			m_szState = "ShootState";

			StopAllCoroutines();
			StartCoroutine(MainLoop());
		}
	}

	void	ArrowLookAt(Vector3 v3Target)
	{
		m_Arrow.transform.LookAt(v3Target);
		m_Arrow.transform.Rotate(new Vector3(270.0f, 0.0f, 0.0f));
	}

	void	CheckMoveRect()
	{
		if (transform.position.x < m_MoveRect.xMin ||
			transform.position.x > m_MoveRect.xMax)
		{
			// Only the axis that left the rect is restored from the previous frame, so an x of 23
			// snaps back to the last x while z keeps moving.
			transform.position = new Vector3(m_v3PrevPos.x, transform.position.y, transform.position.z);
		}
		if (transform.position.z < m_MoveRect.yMin ||
			transform.position.z > m_MoveRect.yMax)
		{
			transform.position = new Vector3(transform.position.x, transform.position.y, m_v3PrevPos.z);
		}

		m_v3PrevPos = transform.position;
	}

	void ChangeState(string szState)
	{
		m_szState = szState;
	}

	IEnumerator	MainLoop()
	{
		while (true)
		{
			yield return StartCoroutine(m_szState);
			StopCoroutine(m_szState);
		}
	}

	IEnumerator	IdleState()
	{
		GetComponent<CCharacterAnimation>().StartAnimation("READY", true, 1.0f, 0.0f);


		while (true)
		{
			if (m_isMove)
			{
				m_szState = "MoveState";
				m_fSpeed = 0.0f;
				// Movement starts from standstill along the wished direction.
				m_v3PrevDir = m_v3TargetDir;
				break;
			}

			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 

			// Turns at CHARACTER_ROTATION_SPEED degrees per second; the sign of the cross
			// product's y picks the side, and a sign change after the step means it overshot, so
			// the facing snaps to the goal, as it does directly under 10 degrees.
			if (Vector3.Angle(transform.forward, Vector3.forward) > 10.0f)
			{
				float fDir = Vector3.Cross(transform.forward, Vector3.forward).y > 0 ?  1.0f : -1.0f;
				transform.Rotate(new Vector3(0.0f, Define.CHARACTER_ROTATION_SPEED * fDir * fDeltaTime, 0.0f));

				float fDir2		= Vector3.Cross(transform.forward, Vector3.forward).y > 0 ?  1.0f : -1.0f;
				if (fDir != fDir2)
				{
					transform.forward = Vector3.forward;
				}
			}
			else
			{
				transform.forward = Vector3.forward;
			}

			if (m_szState != "IdleState") break;
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator	MoveState()
	{
		GetComponent<CCharacterAnimation>().StartAnimation("MOVE_RUN", true, 1.2f, 0.5f);

		while (true)
		{
			if (!m_isMove)
			{
				m_szState = "BreakState";
				break;
			}

			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 

			if (Vector3.Angle(transform.forward, m_v3PrevDir) > 10.0f)
			{
				float fDir = Vector3.Cross(transform.forward, m_v3PrevDir).y > 0 ?  1.0f : -1.0f;
				transform.Rotate(new Vector3(0.0f, Define.CHARACTER_ROTATION_SPEED * fDir * fDeltaTime, 0.0f));

				float fDir2 = Vector3.Cross(transform.forward, m_v3PrevDir).y > 0 ?  1.0f : -1.0f;

				if (fDir != fDir2)
				{
					transform.forward = m_v3PrevDir;
				}
			}
			else
			{
				transform.forward = m_v3PrevDir;
			}

			// With a heading of (0,0,1), a wish of (0,0,-1) is 180 degrees and brakes, and a wish
			// of (1,0,0) is 90 degrees and goes to RotateState; under 45 degrees the wish is not
			// taken up and the heading stays.
			if (Vector3.Angle(m_v3PrevDir, m_v3TargetDir) >= 120.0f)
			{
				// True when the wish lies clockwise from the heading seen from above; BreakState
				// uses it for its stop clip and its 90 degree turn.
				m_isRotationDirClock = Vector3.Cross(m_v3PrevDir, m_v3TargetDir).y > 0 ? true : false;
				m_szState = "BreakState";
				m_v3PrevDir = m_v3TargetDir;
				break;
			}
			else if (Vector3.Angle(m_v3PrevDir, m_v3TargetDir) >= 45.0f)
			{
				m_szState = "RotateState";
				m_v3PrevDir = m_v3TargetDir;
				break;
			}

			// Speeds up by CHARACTER_ACCELATION per second; one frame may pass CHARACTER_MAX_SPEED
			// before the next frame clamps it.
			m_fSpeed = m_fSpeed < Define.CHARACTER_MAX_SPEED ? m_fSpeed + Define.CHARACTER_ACCELATION * fDeltaTime : Define.CHARACTER_MAX_SPEED;

			transform.position += m_v3PrevDir.normalized * m_fSpeed * fDeltaTime;

			if (m_szState != "MoveState") break;
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator BreakState()
	{
		CCharacterAnimation ani = GetComponent<CCharacterAnimation>();
		string szAniName = m_isRotationDirClock ? "DRIBBLE_STOP_RIGHT" : "DRIBBLE_STOP_LEFT";
		ani.StartAnimation(szAniName, false, 1.0f, 0.3f);

		// Slows by twice the max speed per second, so from full speed the glide lasts half a
		// second of scaled time.
		while (m_fSpeed > 0.0f)
		{
			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 

			m_fSpeed -= Define.CHARACTER_MAX_SPEED * 2.0f * fDeltaTime;
			if (m_fSpeed < 0.0f) m_fSpeed = 0.0f;
			transform.position += m_v3PrevDir.normalized * m_fSpeed * fDeltaTime;

			yield return new WaitForEndOfFrame();
		}

		// The side comes from the last hard turn MoveState recorded; a stop through StopMove
		// reuses whatever side was stored.
		if (m_isRotationDirClock)
		{
			transform.Rotate(new Vector3(0.0f, 90.0f, 0.0f));
		}
		else
		{
			transform.Rotate(new Vector3(0.0f, -90.0f, 0.0f));
		}

		// Only when no other state was set meanwhile does the heading take the wish and IdleState
		// resume; IdleState moves on to MoveState if the move flag is still set.
		if (m_szState == "BreakState")
		{
			m_v3PrevDir = m_v3TargetDir;
			m_szState = "IdleState";
		}
	}


	IEnumerator RotateState()
	{
		string szAniName = Vector3.Cross(transform.forward, m_v3PrevDir).y > 0.0f ? "TURN_RIGHT" : "TURN_LEFT";
		float fTime = 0.0f;
		// A turn keeps 70 percent of max speed, and MoveState speeds up again from there.
		m_fSpeed = Define.CHARACTER_MAX_SPEED * 0.7f;
		GetComponent<CCharacterAnimation>().StartAnimation(szAniName, false, 2.0f, 0.5f);

		while (fTime < 0.5f)
		{
			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 
			fTime += fDeltaTime;

			// For 0.5 s of scaled time the turn follows each new non-zero wish, turning at a fixed
			// 180 degrees per second and moving along the facing.
			if(m_v3PrevDir != m_v3TargetDir && 
				m_v3TargetDir != Vector3.zero)
			{
				m_v3PrevDir = m_v3TargetDir;
			}

			if (Vector3.Angle(transform.forward, m_v3PrevDir) > 10.0f)
			{
				float fDir = Vector3.Cross(transform.forward, m_v3PrevDir).y > 0 ?  1.0f : -1.0f;
				transform.Rotate(new Vector3(0.0f, 180.0f * fDir * fDeltaTime, 0.0f));

				float fDir2 = Vector3.Cross(transform.forward, m_v3PrevDir).y > 0 ?  1.0f : -1.0f;

				if (fDir != fDir2)
				{
					transform.forward = m_v3PrevDir;
				}
			}
			else
			{
				transform.forward = m_v3PrevDir;
			}


			transform.position += transform.forward.normalized * m_fSpeed * fDeltaTime;

			yield return new WaitForEndOfFrame();
		}

		if (m_szState == "RotateState")
		{
			m_szState = "MoveState";
		}
	}

	IEnumerator	ShootState()
	{
		CCharacterAnimation ani = GetComponent<CCharacterAnimation>();
		string aniName = m_isBackShoot ? "BACKHAND_DOWNSWING" : "SLAP_SHOT_DOWNSWING";
		ani.StartAnimation(aniName, false, 1.5f, 0.2f);

		// One frame passes before CalcShoot is called and before the clip is polled.
		yield return new WaitForEndOfFrame();
		bool isCollisionCheck = false;
		m_GameManager.GetComponent<CGameManager>().CalcShoot();

		while (ani.IsPlaying())
		{
			float	fAniTime = ani.GetCurAniTime();
			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 
			// The same point the camera aims at in ShootMode; the skater turns to face it while
			// the swing plays.
			Vector3 v3GoalPos = new Vector3(0.0345f, 0.0f, 49.2f);
			Vector3	v3Goal = (v3GoalPos - transform.position).normalized;

			if (fAniTime > 0.2f && m_GameManager != null && ! isCollisionCheck)
			{
				isCollisionCheck = true;
			}

			if (Vector3.Angle(transform.forward, v3Goal) > 10.0f)
			{
				float fDir = Vector3.Cross(transform.forward, v3Goal).y > 0 ?  1.0f : -1.0f;
				transform.Rotate(new Vector3(0.0f, Define.CHARACTER_ROTATION_SPEED * fDir * fDeltaTime, 0.0f));

				float fDir2 = Vector3.Cross(transform.forward, v3Goal).y > 0 ?  1.0f : -1.0f;

				if (fDir != fDir2)
				{
					transform.forward = v3Goal;
				}
			}
			else
			{
				transform.forward = v3Goal;
			}

			// Glides to a halt along m_v3PrevDir, losing 1.2 times the max speed per second.
			m_fSpeed = m_fSpeed > 0.0f ? m_fSpeed - Define.CHARACTER_MAX_SPEED * 1.2f * fDeltaTime : 0.0f;

			transform.position += m_v3PrevDir.normalized * m_fSpeed * fDeltaTime;

			yield return new WaitForEndOfFrame();
		}

		m_fSpeed = 0.0f;

		if(m_szState == "ShootState")
			m_szState = "IdleState";
	}

	IEnumerator	ReadyShootState()
	{
		CCharacterAnimation ani = GetComponent<CCharacterAnimation>();
		string aniName = m_isBackShoot ? "BACKHAND_BACKSWING" : "SLAP_SHOT_BACKSWING";
		ani.StartAnimation(aniName, false, 1.5f, 0.2f);

		yield return new WaitForEndOfFrame();

		while (ani.IsPlaying())
		{
			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 
			Vector3 v3GoalPos = new Vector3(0.0345f, 0.0f, 49.2f);
			Vector3	v3Goal = (v3GoalPos - transform.position).normalized;

			if (Vector3.Angle(transform.forward, v3Goal) > 10.0f)
			{
				float fDir = Vector3.Cross(transform.forward, v3Goal).y > 0 ?  1.0f : -1.0f;
				transform.Rotate(new Vector3(0.0f, Define.CHARACTER_ROTATION_SPEED * fDir * fDeltaTime, 0.0f));

				float fDir2 = Vector3.Cross(transform.forward, v3Goal).y > 0 ?  1.0f : -1.0f;

				if (fDir != fDir2)
				{
					transform.forward = v3Goal;
				}
			}
			else
			{
				transform.forward = v3Goal;
			}

			m_fSpeed = m_fSpeed > 0.0f ? m_fSpeed - Define.CHARACTER_MAX_SPEED * 1.2f * fDeltaTime : 0.0f;

			transform.position += m_v3PrevDir.normalized * m_fSpeed * fDeltaTime;

			yield return new WaitForEndOfFrame();
		}

		aniName = m_isBackShoot ? "BACKHAND_BACKSWING_STOP" : "SLAP_SHOT_BACKSWING_STOP";
		// After the backswing ends, the stop pose loops until Shoot or another state replaces the
		// wind-up.
		ani.StartAnimation(aniName, true, 1.0f, 0.5f);

		while (true)
		{
			if (m_szState != "ReadyShootState") break;
			yield return new WaitForEndOfFrame();
		}
	}

	IEnumerator ResultState()
	{
		GetComponent<CCharacterAnimation>().StartAnimation("IDLE", true, 1.0f, 0.5f);

		// This pause ignores CGameManager.m_fTimeScale, unlike the turning below.
		yield return new WaitForSeconds(0.5f);

		while (GetComponent<CCharacterAnimation>().IsPlaying())
		{
			float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale; 
			Vector3 v3Target = Camera.main.transform.position - transform.position;
			v3Target.y = transform.position.y;

			if (Vector3.Angle(transform.forward, v3Target) > 10.0f)
			{
				float fDir = Vector3.Cross(transform.forward, v3Target).y > 0 ?  1.0f : -1.0f;
				// Turns toward the main camera at 40 percent of the usual rotation speed.
				transform.Rotate(new Vector3(0.0f, Define.CHARACTER_ROTATION_SPEED * fDir * fDeltaTime * 0.4f, 0.0f));

				float fDir2		= Vector3.Cross(transform.forward, v3Target).y > 0 ?  1.0f : -1.0f;
				if (fDir != fDir2)
				{
					transform.forward = v3Target;
				}
			}
			else
			{
				transform.forward = v3Target;
			}

			if (m_szState != "ResultState") break;
			yield return new WaitForEndOfFrame();
		}
	}
}
