/*
 * Each frame, places the camera according to the shared static m_eCameraState. PlayMode follows
 * the character, ShootMode drops toward a fixed aim point near the goal, and ScoreMode closes in
 * on the character. Every mode works out the same follow pose from the character's position and
 * ramps the static m_fTime toward 1 by time-scaled frame time. ShootMode and ScoreMode store the
 * pose they set, and PlayMode blends from that stored pose back to the follow pose while m_fTime
 * is below 1.
 */
using UnityEngine;

class CCameraController : MonoBehaviour
{
	public GameObject m_Character;
	public GameObject m_Puck;
	public	static	eCAMERA_STATE m_eCameraState;
	/// <summary>
	/// Blend factor shared by all modes; at 1 the mode's end pose is reached, so setting it below 1
	/// restarts a blend.
	/// </summary>
	static	public	float	m_fTime = 1.0f;

	private	Vector3	m_v3Position;
	private Vector3 m_v3Target;


	void Awake()
	{
		m_v3Position = new Vector3();
		m_v3Target = new Vector3();
	}
	// Use this for initialization
	void Start ()
	{
		m_eCameraState = eCAMERA_STATE.PLAY;
		// Starting at 1 makes PlayMode use the follow pose at once instead of blending from the
		// zero vectors set in Awake.
		m_fTime = 1.0f;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch(m_eCameraState)
		{
		case eCAMERA_STATE.PLAY: PlayMode(); break;
		case eCAMERA_STATE.SHOOT: ShootMode(); break;
		case eCAMERA_STATE.SCORE: ScoreMode(); break;
		}
	}

	void	PlayMode()
	{
		Vector3	v3CharacterPos = m_Character.transform.position;
		Vector3	v3CameraPos = transform.position;

		// Follow pose example: a character at x 4, z 10 gives a camera at (6, 12.9, -15.5); once
		// the character passes z 25.5 the camera z holds at 0.
		v3CameraPos.x = v3CharacterPos.x == 0.0f ? 0.0f : v3CharacterPos.x * 1.5f;
		v3CameraPos.y = v3CharacterPos.x == 0.0f ? 12.5f : 12.5f + Mathf.Abs(v3CharacterPos.x) * 0.1f;
		v3CameraPos.z = v3CharacterPos.z > 25.5f ? 0.0f : v3CharacterPos.z - 25.5f;

		float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale;
		m_fTime = m_fTime < 1.0f ? m_fTime + fDeltaTime : 1.0f;

		Vector3 v3RetPos = Vector3.Lerp(m_v3Position, v3CameraPos, m_fTime);
		Vector3 v3RetTarget = Vector3.Lerp(m_v3Target, v3CharacterPos + Vector3.up * 4.0f, m_fTime);

		transform.position = v3RetPos;
		transform.LookAt(v3RetTarget);
	}

	void	ShootMode()
	{
		Vector3	v3CharacterPos = m_Character.transform.position;
		Vector3	v3CameraPos = transform.position;

		v3CameraPos.x = v3CharacterPos.x == 0.0f ? 0.0f : v3CharacterPos.x * 1.5f;
		v3CameraPos.y = v3CharacterPos.x == 0.0f ? 12.5f : 12.5f + Mathf.Abs(v3CharacterPos.x) * 0.1f;
		v3CameraPos.z = v3CharacterPos.z > 25.5f ? 0.0f : v3CharacterPos.z - 25.5f;

		Vector3 v3CameraPos2 = v3CameraPos - Vector3.up* 5.0f;
		Vector3 v3CameraTarget = new Vector3(0.0345f, 2.0f, 49.2f);

		float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale;
		// The doubled rate finishes a blend started from 0 in half a second at a time scale of 1.
		m_fTime = m_fTime < 1.0f ? m_fTime + fDeltaTime * 2.0f : 1.0f;

		Vector3 v3RetPos = Vector3.Lerp(v3CameraPos, v3CameraPos2, m_fTime);
		Vector3 v3RetTarget = Vector3.Lerp(v3CharacterPos + Vector3.up * 4.0f, v3CameraTarget, m_fTime);

		transform.position = v3RetPos;
		transform.LookAt(v3RetTarget);

		m_v3Position = v3RetPos;
		m_v3Target = v3RetTarget;
	}

	void	ScoreMode()
	{
		Vector3	v3CharacterPos = m_Character.transform.position;
		Vector3	v3CameraPos = transform.position;

		v3CameraPos.x = v3CharacterPos.x == 0.0f ? 0.0f : v3CharacterPos.x * 1.5f;
		v3CameraPos.y = v3CharacterPos.x == 0.0f ? 12.5f : 12.5f + Mathf.Abs(v3CharacterPos.x) * 0.1f;
		v3CameraPos.z = v3CharacterPos.z > 25.5f ? 0.0f : v3CharacterPos.z - 25.5f;

		Vector3 v3Dir = (v3CameraPos - v3CharacterPos);
		// A point 7 units from the character along the line toward the follow pose, raised by 1,
		// so the camera closes in from its usual side.
		Vector3 v3CameraPos2 = v3CharacterPos + v3Dir.normalized * 7.0f  + Vector3.up * 1.0f;
		Vector3 v3CameraTarget = v3CharacterPos + Vector3.up * 4.0f + Vector3.right * 1.25f;

		float	fDeltaTime = Time.deltaTime * CGameManager.m_fTimeScale;
		m_fTime = m_fTime < 1.0f ? m_fTime + fDeltaTime : 1.0f;

		Vector3 v3RetPos = Vector3.Lerp(v3CameraPos, v3CameraPos2, m_fTime);
		Vector3 v3RetTarget = v3CameraTarget;

		transform.position = v3RetPos;
		transform.LookAt(v3RetTarget);

		m_v3Position = v3RetPos;
		m_v3Target = v3RetTarget;

	}
}
