/*
 * Renames the character's clips to upper-case keys on Awake and then plays them by those keys.
 * StartAnimation records the current clip and its base speed, and Update multiplies that speed by
 * CGameManager.m_fTimeScale every frame so game-wide slowdowns also slow the animation.
 */
using UnityEngine;

class CCharacterAnimation : MonoBehaviour
{
	public	string	m_szAnimationName = string.Empty;
	private	float	m_fSpeed = 1.0f;

	// Use this for initialization
	void Awake ()
	{
		AnimationReNaming();
	}
	
	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
		animation[m_szAnimationName].speed = m_fSpeed * CGameManager.m_fTimeScale;
	}

	void	AnimationReNaming()
	{
		// Callers such as CCharacterController use only the new names, so each source clip has to
		// exist under its old name here.
		animation["idle02"].name = "IDLE";
		animation["ready"].name = "READY";
		animation["dribble_stop_left"].name = "DRIBBLE_STOP_LEFT";
		animation["dribble_stop_right"].name = "DRIBBLE_STOP_RIGHT";
		animation["forward_skating"].name = "MOVE_RUN";
		animation["slap_shot_forehand_downswing"].name = "SLAP_SHOT_DOWNSWING";
		animation["slap_shot_forehand_backswing"].name = "SLAP_SHOT_BACKSWING";
		animation["slap_shot_forehand_backswing_stop"].name = "SLAP_SHOT_BACKSWING_STOP";
		animation["slap_shot_forehand_half_downswing"].name = "SLAP_SHOT_HALF_DOWNSWING";
		animation["wrist_shot_backswing_02"].name = "BACKHAND_BACKSWING";
		animation["wrist_shot_backswing_stop"].name = "BACKHAND_BACKSWING_STOP";
		animation["wrist_shot_backswing_downswing"].name = "BACKHAND_DOWNSWING";
		animation["turn_left"].name = "TURN_LEFT";
		animation["turn_right"].name = "TURN_RIGHT";
	}

	public void	StartAnimation(string szName, bool isLoop, float fSpeed = 1.0f, float fBlendTime = 0.5f)
	{
		// A request for the clip already current is ignored, so a looping clip keeps its phase and
		// a repeated call cannot restart it or change its speed.
		if (m_szAnimationName == szName) return;

		m_szAnimationName = szName;
		// ClampForever holds the last frame, which IsPlaying treats as finished once time reaches
		// the clip length.
		animation[szName].wrapMode = isLoop? WrapMode.Loop : WrapMode.ClampForever;
		animation[szName].blendMode = AnimationBlendMode.Blend;
		animation[szName].time = 0.0f;
		m_fSpeed = fSpeed;
		animation.CrossFade(szName, fBlendTime);
	}

	/// <summary>
	/// A clamped clip keeps playing on its last frame, so it counts as playing only until its end.
	/// </summary>
	public	bool	IsPlaying()
	{
		AnimationState state = animation[m_szAnimationName];
		return animation.isPlaying && (state.wrapMode == WrapMode.Loop || state.time < state.length);
	}

	public	float	GetCurAniTime()
	{
		return animation[m_szAnimationName].time;
	}
}
