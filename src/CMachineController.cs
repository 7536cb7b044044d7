/*
 * Turns the object about the Y axis toward a target and shows its siren while ON, and hides the
 * siren and stops turning while OFF. On and Off only set the state, and Update does the work each
 * frame.
 */
using UnityEngine;


class CMachineController : MonoBehaviour {
	public GameObject m_Siren;
	public float m_fRotateSpeed;

	private eMACHINE_STATE m_eMachineState;
	
	private Vector3 m_v3TargetPos;
	
	
	private void Awake() {
		m_eMachineState = eMACHINE_STATE.OFF;
		m_v3TargetPos = new Vector3();
	}

	private void Start() {
	
	}
	
	private void Update() {
		switch(m_eMachineState) {
		case eMACHINE_STATE.ON:
			m_Siren.SetActiveRecursively(true);
			Vector3 v3Temp = m_v3TargetPos - transform.position;
			if(Vector3.Angle(transform.forward, v3Temp) > 3.0f) {
				// The sign of the cross product's y picks the turn direction toward the target.
				// Within 3 degrees the object snaps with LookAt instead of stepping.
				float fDot = Vector3.Cross(transform.forward, v3Temp).y > 0.0f ? 1.0f : -1.0f;
				float fTime = Time.deltaTime * CGameManager.m_fGameSpeed;
				// m_fRotateSpeed is in degrees per second, scaled by game speed.
				transform.Rotate(new Vector3(0.0f, m_fRotateSpeed * fDot * fTime, 0.0f));
			}
			else {
				transform.LookAt(m_v3TargetPos);
			}
			break;
		case eMACHINE_STATE.OFF:
			m_Siren.SetActiveRecursively(false);
			break;
		}
	
	}
	
	private void On(Vector3 v3Target) {
		m_eMachineState = eMACHINE_STATE.ON;
		// The target's height is dropped to 0.
		m_v3TargetPos = new Vector3(v3Target.x, 0, v3Target.z);
	}
	
	private void Off() {
		m_eMachineState = eMACHINE_STATE.OFF;
	}
	
}
