/*
 * Moves the hockey puck through a small state machine (READY, PASS_TO_PLAYER, PREV_SHOOT, SHOOT)
 * that the game manager drives by calling PassToPlayer, PrevShoot, Shoot and PuckReset. Update
 * counts down m_fResetTime while the puck is in play, and asks the game manager to score once it
 * runs out. FixedUpdate handles pause and slow motion, and raycasts along the last step's travel
 * to catch goalie, goal and back-wall hits. The collision and trigger callbacks cap the speed off
 * goal posts and report goals. m_v3PrevPosition and m_fPower carry the last physics step's
 * position and speed into the next step.
 */
using UnityEngine;
using System.Collections;

class CPuckContoroller : MonoBehaviour
{
	//-------------------------------------------------------------------------
	// Value
	//-------------------------------------------------------------------------
    public GameObject m_GameManager;
	public Vector3 m_v3Direction;
    public Texture2D m_texNormal;
    public Texture2D m_texSpecial;
    public Color[] m_Color;
    /// <summary>
    /// Speed at the end of the last physics step; FixedUpdate uses it to keep the puck's speed
    /// while the game is paused.
    /// </summary>
    public float m_fPower;
	/// <summary>
	/// Seconds left before the play ends on its own, scaled by CGameManager.m_fTimeScale. It is set
	/// to 4 by a pass and to 1 after a goalie or goal-post hit.
	/// </summary>
	public float m_fResetTime;
	/// <summary>
	/// Once set, the next Update moves the puck back to the start point and clears the flag.
	/// </summary>
	public bool m_isReset;
	public ePUCK_STATE m_ePuckState;

	private Vector3 m_v3PrevPosition;
    private int m_nIndex;
    private float m_fLightTime;



	//=========================================================================
	// Default Function
	//=========================================================================
	void Awake() 
	{
		m_v3PrevPosition = new Vector3();
        m_nIndex = 0;
        m_fLightTime = 0;
	}

	private void Start() 
	{
	}

	private void Update()
	{
		// Play State
		switch (m_ePuckState)
		{
		case ePUCK_STATE.READY:
			rigidbody.velocity = Vector3.zero;
			break;

		case ePUCK_STATE.PASS_TO_PLAYER:
        case ePUCK_STATE.PREV_SHOOT:
        case ePUCK_STATE.SHOOT:
			// In play, the countdown runs at game time scale. When it passes zero the game manager
			// scores the play, and the puck returns to READY, which stops it.
			m_fResetTime -= Time.deltaTime * CGameManager.m_fTimeScale;
			if (0.0f > m_fResetTime)
			{
                m_GameManager.SendMessage("CalcScore");
				m_ePuckState = ePUCK_STATE.READY;
			}

			break;

		case ePUCK_STATE.MOVE:
			break;
		}


		// Puck RESET
		if (m_isReset)
		{
			m_ePuckState = ePUCK_STATE.READY;

			rigidbody.velocity = Vector3.zero;
			// Fixed start point that the m_isReset flag sends the puck to; PuckReset instead takes
			// the position from its caller.
			transform.position = new Vector3(0.0f, 0.2f, 7.0f);
            m_isReset = false;

			CGameManager.m_ePlayState = ePLAY_STATE.NONE;
		}


        // Runs every frame in every state, so the light colour keeps cycling even while the puck
        // is READY.
        ColorChange();
	}

	// Collision 처리 순서 문제로 FixedUpdate()
	private void FixedUpdate()
	{
		// Time Scale 0이면 Pause
		if (0.0f == CGameManager.m_fTimeScale)
		{
			// When paused, the puck is pinned to its last position, and its velocity is rescaled
			// to the stored speed so that it moves on at the same pace when play resumes.
			transform.position = m_v3PrevPosition;
			rigidbody.velocity = rigidbody.velocity.normalized * m_fPower;

			return;
		}
		// Time Scale에 따른 퍽 위치 보정(Scale이 변할때 게임이 끊어보이는 문제 방지)
		else if (1.0f > CGameManager.m_fTimeScale)
        {
            // Pulls the puck back toward the last position by (1 - scale). For example, at scale
            // 0.25 it keeps only 25% of this step's movement.
            transform.position += (m_v3PrevPosition - transform.position) * (1.0f - CGameManager.m_fTimeScale);
		}


		RaycastHit hitInfo;
		Ray ray = new Ray(transform.position, rigidbody.velocity.normalized);
        float fDistance = Vector3.Distance(transform.position, m_v3PrevPosition);
        // A step with no movement still casts a ray of length float.Epsilon rather than zero.
        fDistance = 0.0f >= fDistance ? float.Epsilon : fDistance;
		// 지난 프레임 위치 레이캐스트 체크 (Collision 전에 Transform이 옮겨지는 문제 해결)
		if (Physics.Raycast(ray, out hitInfo, fDistance))
		{
			// Player
			if ("Goalie" == hitInfo.collider.name)
			{
                if (hitInfo.collider.isTrigger)
                {
                    return;
                }

				// A solid goalie hit sends the puck back along z at one-twentieth of its speed.
				// For example, speed 30 becomes 1.5, and the countdown drops to 1 s.
				float fPower = rigidbody.velocity.magnitude / 20.0f;
				Vector3 v3Direction = rigidbody.velocity.normalized;
				v3Direction.z *= -1;
				rigidbody.velocity = v3Direction * fPower;

				m_fResetTime = 1.0f;

				if (CCameraController.m_eCameraState == eCAMERA_STATE.SHOOT)
				{
					CCameraController.m_eCameraState = eCAMERA_STATE.PLAY;
					CCameraController.m_fTime = 0.0f;
				}
			}
			// Goal
			else if (true == hitInfo.collider.name.Contains("Goal"))
			{
				float fPower = (7.0f < rigidbody.velocity.magnitude) ? 7.0f : rigidbody.velocity.magnitude;
				Vector3 v3Direction = rigidbody.velocity.normalized;
                // Sets the puck 0.1 back from the hit point along its path and caps its speed at
                // 7.
                transform.position = hitInfo.point - v3Direction * 0.1f;
				rigidbody.velocity = v3Direction * fPower;
				m_fResetTime = 1.0f;
			}
            // Back Wall
            if ("Wall_Back" == hitInfo.collider.name)
            {
                m_GameManager.SendMessage("CalcScore");
                m_ePuckState = ePUCK_STATE.READY;
                return;
            }
		}


		// 중력 리셋
        Physics.gravity = new Vector3(0.0f, -9.8f, 0.0f);

		m_v3PrevPosition = transform.position;
        m_fPower = rigidbody.velocity.magnitude;
	}

	private IEnumerator OnCollisionEnter(Collision col)
	{
		// 중력 리셋
        Physics.gravity = new Vector3(0.0f, -9.8f, 0.0f);

        // Matches goal colliders by name (which also covers "Goalie") unless they are triggers,
        // caps the speed at 7, and reports the contact point so a sound can be played.
        if (true == col.gameObject.name.Contains("Goal") && false == col.collider.isTrigger)
	    {
			float fPower = (7.0f < rigidbody.velocity.magnitude) ? 7.0f : rigidbody.velocity.magnitude;
			Vector3 v3Direction = rigidbody.velocity.normalized;
			rigidbody.velocity = v3Direction * fPower;
			m_fResetTime = 1.0f;

			// 사운드 재생
            m_GameManager.SendMessage("PuckCollision", col.contacts[0].point);
		}

		yield return new WaitForEndOfFrame();
	}

	private IEnumerator OnTriggerEnter(Collider col)
	{
		// 중력 리셋
        Physics.gravity = new Vector3(0.0f, -9.8f, 0.0f);

		// The camera switch and the goal check happen 0.5 s after the trigger. A puck that has
		// returned to READY by then does not count as a goal.
		yield return new WaitForSeconds(0.5f);

        if (CCameraController.m_eCameraState == eCAMERA_STATE.SHOOT)
        {
            CCameraController.m_eCameraState = eCAMERA_STATE.PLAY;
            CCameraController.m_fTime = 0.0f;
        }

        if ("Score" == col.name)
        {
			if (m_ePuckState != ePUCK_STATE.READY)
			{
				// 득점 처리
				m_GameManager.SendMessage("Goal");
			}
		}
	}




	//=========================================================================
	// Function used by Other Class
	//=========================================================================
	private void PassToPlayer(Vector3 v3Dir)
	{
		// A pass is accepted only from READY; this turns on the trail and gives the play 4 s.
		if (ePUCK_STATE.READY == m_ePuckState)
		{
            GetComponent<TrailRenderer>().enabled = true;
			m_ePuckState = ePUCK_STATE.PASS_TO_PLAYER;
			rigidbody.velocity = v3Dir;
			m_fResetTime = 4.0f;
		}
	}

    private void PrevShoot(Vector3 v3Dir)
    {
		// Changes direction but keeps the current speed, and is ignored once the puck has been
		// shot.
		if (ePUCK_STATE.SHOOT != m_ePuckState)
        {
            m_ePuckState = ePUCK_STATE.PREV_SHOOT;
            rigidbody.velocity = v3Dir.normalized * rigidbody.velocity.magnitude;
        }
    }

    private void Shoot(Vector3 v3Velocity)
	{
		m_ePuckState = ePUCK_STATE.SHOOT;
		rigidbody.velocity = v3Velocity;



		// 슛 카메라
		if (CCameraController.m_eCameraState == eCAMERA_STATE.PLAY)
		{
		    CCameraController.m_eCameraState = eCAMERA_STATE.SHOOT;
		    CCameraController.m_fTime = 0.0f;
		}



	}

	private void PuckReset(Vector3 v3Pos)
	{
        GetComponent<TrailRenderer>().enabled = false;
		transform.position = v3Pos;
        // Setting the previous position equal to the new one keeps the next raycast and
        // slow-motion pull from spanning the jump.
        m_v3PrevPosition = transform.position;
        transform.eulerAngles = new Vector3(270.0f, 0.0f, 0.0f);
		m_ePuckState = ePUCK_STATE.READY;
	}

    private void ColorChange()
    {
        // Next colour index, wrapping to 0 after the last one. With three colours the cycle runs
        // 0, 1, 2, 0.
        int index = (m_nIndex < m_Color.Length - 1) ? (m_nIndex + 1) : 0;

        light.color = Color.Lerp(m_Color[m_nIndex], m_Color[index], m_fLightTime);
        // Blend progress rises at 5 × game speed per second, so at speed 1 each colour fades into
        // the next in 0.2 s.
        m_fLightTime += Time.deltaTime * CGameManager.m_fGameSpeed * 5.0f;

        if (1.0f < m_fLightTime)
        {
            m_fLightTime = 0.0f;
            m_nIndex = index;
        }
    }

    /// <summary>
    /// Special mode turns on the light and swaps the trail texture; normal mode turns the light
    /// off.
    /// </summary>
    private void SetPuckEffect(bool isSpecial)
    {
        light.enabled = isSpecial;
        Texture2D tex = (true == isSpecial) ? m_texSpecial : m_texNormal;
        GetComponent<TrailRenderer>().material.mainTexture = tex;
    }
}
