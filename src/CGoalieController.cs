/*
 * Runs the goalie as a coroutine state machine keyed by name: MainLoop starts whichever state
 * m_szState names and waits for it to end. IdleState keeps the goalie 5 units from a fixed goal
 * point, facing the player. DefenceState plays one dive chosen from m_eDefenceDiretion, then
 * switches back to IdleState. The message handlers just store their inputs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

class CGoalieController : MonoBehaviour {

	Vector3 m_v3PlayerPos;

	public string m_szState = string.Empty;
	public eSHOOT_DIRECTION m_eDefenceDiretion = eSHOOT_DIRECTION.CENTER;

	void Awake () {
		m_v3PlayerPos = new Vector3 ();
	}
	
	void Start () {
		StartCoroutine (MainLoop ());
	}
	
	void Update () {
	}
	
	void SetDefenceDirection(eSHOOT_DIRECTION eDir)
	{
		m_eDefenceDiretion = eDir;
	}
	
	void ChangeState(string szState)
	{
		m_szState = szState;
	}
	
	void SetPlayerPosition(Vector3 v3Pos)
	{
		m_v3PlayerPos = v3Pos;
	}
	
	/// <summary>
	/// Mirrors left and right, so a shot to LEFT plays DEFENCE_RIGHT, while center stays center; an
	/// unlisted value gives an empty name.
	/// </summary>
	string GetAnimationName()
	{
		switch (m_eDefenceDiretion) {
		case eSHOOT_DIRECTION.LEFT:			return "DEFENCE_RIGHT";
		case eSHOOT_DIRECTION.LEFT_UP:		return "DEFENCE_RIGHT_UP";
		case eSHOOT_DIRECTION.LEFT_DOWN:	return "DEFENCE_RIGHT_DOWN";
		case eSHOOT_DIRECTION.CENTER:		return "DEFENCE_CENTER";
		case eSHOOT_DIRECTION.CENTER_UP:	return "DEFENCE_CENTER_UP";
		case eSHOOT_DIRECTION.CENTER_DOWN:	return "DEFENCE_CENTER_DOWN";
		case eSHOOT_DIRECTION.RIGHT:		return "DEFENCE_LEFT";
		case eSHOOT_DIRECTION.RIGHT_UP:		return "DEFENCE_LEFT_UP";
		case eSHOOT_DIRECTION.RIGHT_DOWN:	return "DEFENCE_LEFT_DOWN";
		}
		
		return string.Empty;
	}
	
	IEnumerator MainLoop()
	{
		while (true) 
		{
			yield return StartCoroutine (m_szState);
			StopCoroutine(m_szState);
		}
	}
	
	IEnumerator IdleState()
	{
		GetComponent<CGoalieAnimation> ().StartAnimation ("IDLE", true, 1.0f, 0.5f);
		while (true) 
		{
			Vector3 v3Center = new Vector3 (0.0f, 0.05751914f, 49.2f);
			Vector3 v3Dir = (m_v3PlayerPos - v3Center).normalized;
			
			// When the direction to the player differs from the current facing, the goalie snaps
			// onto the 5-unit circle, faces the player and plays the walk clip.
			if(v3Dir != transform.forward)
			{
				GetComponent<CGoalieAnimation> ().StartAnimation ("WALK_BACK", true, 2.0f, 0.1f);
				transform.position = v3Center + v3Dir * 5.0f;
				transform.forward = v3Dir;
			}
			else
			{
				GetComponent<CGoalieAnimation> ().StartAnimation ("IDLE", true, 1.0f, 0.1f);
			}
			
			if(m_szState != "IdleState")
				break;
			else
				yield return new WaitForEndOfFrame ();
		}
	}
	
	IEnumerator DefenceState()
	{
		// 스크립트로 해결, 현재 위치에서 가장 가까운 스팟에서 대기하다가 애니메이션이 끝나면 자기 자리로 이동.
	    // 진짜로 움직이지 않음, 그렇게 보이게 할 뿐!!!
		GetComponent<CGoalieAnimation> ().StartAnimation (GetAnimationName (), false, 1.0f, 0.3f);
		
		yield return new WaitForEndOfFrame ();
		while (GetComponent<CGoalieAnimation> ().IsPlaying ()) 
		{
			yield return new WaitForEndOfFrame ();
		}
		
		m_szState = "IdleState";
	}
}
