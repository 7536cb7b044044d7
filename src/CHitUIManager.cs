/*
 * Drives the on-screen feedback sprites: a hit grade pop, a four-step countdown that switches the
 * game to PLAY, a goal banner and a one- or two-digit combo counter. Each Show or Hide method
 * picks textures and restarts a named coroutine. That coroutine animates the object through its
 * CUIScale, CUIPosition and CUIColor components and then deactivates it. Because the coroutines
 * are restarted by string name, a repeat call cuts the running animation short instead of stacking
 * a second copy.
 */
using UnityEngine;
using System.Collections;

class CHitUIManager : MonoBehaviour {
	//UI
	public GameObject		m_HitUI;
	public GameObject		m_GoalInUI;
	public GameObject		m_ComboUI;
	public Texture2D[]	m_texHit;
	public Texture2D[]	m_texCount;
	public Texture2D[]	m_texNumber;
	public Texture2D[]	m_texGoal;
	public Texture2D	m_texCombo;

	/// <summary>
	/// True while the countdown runs, so ShowCountUI ignores calls until CountUI clears it and the
	/// countdown cannot restart midway.
	/// </summary>
	private bool		m_isCount;

	//SoundManager
	private GameObject m_SoundManager;

	private void Awake() {
		m_isCount = false;
		// Found once by name and may stay null, which is why CountUI checks it before each sound.
		m_SoundManager = GameObject.Find( "SoundManager" );
	}

	private void Start() {
	}

	private void Update() {
	}

	private void ShowHitUI(eSHOOT_LEVEL eLevel) {
		m_HitUI.SetActiveRecursively(true);	
		// The shoot level's integer value indexes m_texHit directly, so the array needs one
		// texture per level in enum order.
		m_HitUI.guiTexture.texture = m_texHit[(int)eLevel];
		// Stopping by name first restarts the pop from its beginning when hits arrive quickly.
		StopCoroutine("HitUI");
		StartCoroutine("HitUI");
	}

	private IEnumerator HitUI() {
		CUIScale uiScale = m_HitUI.GetComponent<CUIScale>();
		CUIPosition uiPos = m_HitUI.GetComponent<CUIPosition>();
		CUIColor uiColor = m_HitUI.GetComponent<CUIColor>();
	
		// Alpha, position and scale are reset first because a restarted run may have been cut off
		// mid-fade or mid-move.
		uiColor.SetAlpha(1.0f);
		uiPos.SetPosition(new Vector2(550, 250));
		uiScale.SetScale(uiScale.GetBaseScale());
		
		Vector2 v2BaseScale = new Vector2(uiScale.GetBaseScale().x, uiScale.GetBaseScale().y);
		// With a base scale of (100,100), the sprite grows from 150 to 200 over 0.2 s while
		// drifting from (550,250) to (575,225). It then shrinks back to 100 while sliding to
		// (600,270) in 0.1 s, fades for 0.5 s and is hidden, 0.8 s in all.
		uiScale.ScaleChange(v2BaseScale * 1.5f, v2BaseScale * 2.0f, 0.2f);
		uiPos.Move(new Vector2(550, 250), new Vector2(550 + v2BaseScale.x * 0.25f, 250 - v2BaseScale.y * 0.25f), 0.2f);
		yield return new WaitForSeconds(0.2f);

		uiPos.Move(new Vector2(550 + v2BaseScale.x * 0.25f, 250 - v2BaseScale.y * 0.25f), new Vector2(600, 270), 0.1f);
		uiScale.ScaleChange(v2BaseScale * 2.0f, v2BaseScale, 0.1f);
		yield return new WaitForSeconds(0.1f);
	
		uiColor.FadeOut(0.5f);
		yield return new WaitForSeconds(0.5f);

		m_HitUI.SetActiveRecursively(false);
	
	}

	private void ShowCountUI() {
		if(m_isCount == false) {
			m_isCount = true;
			StopCoroutine("CountUI");
			StartCoroutine("CountUI");
		}
	}

	private IEnumerator CountUI() {
		// The countdown borrows m_HitUI, the same object the hit pop animates.
		m_HitUI.SetActiveRecursively(true);	
		CUIScale uiScale = m_HitUI.GetComponent<CUIScale>();
		CUIPosition uiPos = m_HitUI.GetComponent<CUIPosition>();
		CUIColor uiColor = m_HitUI.GetComponent<CUIColor>();

		uiPos.SetPosition(new Vector2(400, 240));

		// Steps 0 to 2 each shrink from 183 to 45 while fading and play the tick sound, one second
		// apart.
		m_HitUI.guiTexture.texture = m_texCount[0];
		uiScale.ScaleChange( new Vector2(183, 183), new Vector2(45,45), 1.0f);
		uiColor.FadeOut(1.0f);
		if(m_SoundManager!=null)
			m_SoundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_COUNT, 0, 0, 1);
		yield return new WaitForSeconds(1.0f);

		m_HitUI.guiTexture.texture = m_texCount[1];
		uiScale.ScaleChange( new Vector2(183, 183), new Vector2(45,45), 1.0f);
		uiColor.FadeOut(1.0f);
		if(m_SoundManager!=null)
			m_SoundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_COUNT, 0, 0, 1);
		yield return new WaitForSeconds(1.0f);

		m_HitUI.guiTexture.texture = m_texCount[2];
		uiScale.ScaleChange( new Vector2(183, 183), new Vector2(45,45), 1.0f);
		uiColor.FadeOut(1.0f);
		if(m_SoundManager!=null)
			m_SoundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_COUNT, 0, 0, 1);
		yield return new WaitForSeconds(1.0f);

		// The last image starts from a wider 253x159 size and uses a different sound, and play
		// resumes without waiting for this fade.
		m_HitUI.guiTexture.texture = m_texCount[3];
		uiScale.ScaleChange( new Vector2(253, 159), new Vector2(63,40), 1.0f);
		uiColor.FadeOut(1.0f);
		if(m_SoundManager!=null)
			m_SoundManager.GetComponent<CSoundManager>().PlaySound(Define.SOUND_COUNT_END, 0, 0, 1);
		CGameManager.m_eGameState = eGAME_STATE.PLAY;

		// The flag is cleared one frame after the state change.
		yield return new WaitForEndOfFrame();
		m_isCount = false;
	}

	private void ShowGoalInUI(int nGoal) {
		// nGoal indexes m_texGoal directly, and the texture is set before the restart so the new
		// animation shows it.
		m_GoalInUI.guiTexture.texture = m_texGoal[nGoal];
		StopCoroutine("GoalInUI3");
		StartCoroutine("GoalInUI3");

	}

	private IEnumerator GoalInUI() {
		m_GoalInUI.SetActiveRecursively(true);
		CUIPosition uiPos = m_GoalInUI.GetComponent<CUIPosition>();

		float fTime = 0.0f;
		Vector3 v3Pos = uiPos.GetBasePosition();

		// Shakes around the base position by up to 10 units per axis each frame. fTime advances by
		// game-speed-scaled time, so a game speed of 2 ends the shake after half a real second.
		while(fTime < 1.0f) {
			fTime += Time.deltaTime * CGameManager.m_fGameSpeed;
		
			uiPos.SetPosition(v3Pos + new Vector3(Random.Range(-10.0f, 10.0f), Random.Range(-10.0f, 10.0f), 0.0f));
			yield return new WaitForEndOfFrame();
		}
		m_GoalInUI.SetActiveRecursively(false);
	}

	private IEnumerator GoalInUI2() {
		m_GoalInUI.SetActiveRecursively(true);
		CUIScale uiScale = m_GoalInUI.GetComponent<CUIScale>();
		CUIPosition uiPos = m_GoalInUI.GetComponent<CUIPosition>();
		CUIColor uiColor = m_GoalInUI.GetComponent<CUIColor>();
		uiColor.SetAlpha(1.0f);
		
			
		// Slides in from x 800 to x 400, pulses to 1.5x and back, fades, then returns to the start
		// point before hiding.
		uiPos.Move(new Vector2(800,100), new Vector2(400, 100), 0.3f);
		yield return new WaitForSeconds(0.3f);

		uiScale.ScaleChange(uiScale.GetBaseScale(), uiScale.GetBaseScale()*1.5f, 0.2f);
		yield return new WaitForSeconds(0.2f);

		uiScale.ScaleChange(uiScale.GetBaseScale()*1.5f, uiScale.GetBaseScale(), 0.2f);
		yield return new WaitForSeconds(0.2f);

		uiColor.FadeOut(0.3f);
		yield return new WaitForSeconds(0.3f);	

		uiPos.SetPosition(new Vector2(800,100));
		yield return new WaitForEndOfFrame();	
		yield return new WaitForEndOfFrame();	
	
		m_GoalInUI.SetActiveRecursively(false);
	}
	private IEnumerator GoalInUI3() {
		m_GoalInUI.SetActiveRecursively(true);
		CUIScale uiScale = m_GoalInUI.GetComponent<CUIScale>();
		CUIColor uiColor = m_GoalInUI.GetComponent<CUIColor>();
		uiColor.FadeIn(0.3f);
		// Pops from 0.1x to 1.5x while fading in, then settles to base scale in 0.1 s. The 0.6 s
		// wait covers that settle plus a 0.5 s hold, after which it grows and fades out over 0.3
		// s, 1.1 s in all.
		uiScale.ScaleChange(uiScale.GetBaseScale()*0.1f, uiScale.GetBaseScale()*1.5f, 0.2f);
		yield return new WaitForSeconds(0.2f);

		uiScale.ScaleChange(uiScale.GetBaseScale()*1.5f, uiScale.GetBaseScale(), 0.1f);
		yield return new WaitForSeconds(0.6f);

		uiScale.ScaleChange(uiScale.GetBaseScale(), uiScale.GetBaseScale()*1.5f, 0.3f);
		uiColor.FadeOut(0.3f);
		yield return new WaitForSeconds(0.3f);	
	
		m_GoalInUI.SetActiveRecursively(false);
	}
	private void ShowComboUI(int nCombo) {
		// Activating the whole tree first brings back digit objects that an earlier call switched
		// off, since each branch below disables the ones it does not use.
		m_ComboUI.SetActiveRecursively(true);	

		// Clamping to 99 keeps both digits in 0..9 for m_texNumber. For example, 27 gives nTwo 2
		// and nOne 7 and uses Combo_Left and Combo_Right, while 5 gives nTwo 0 and uses
		// Combo_Center alone.
		if(nCombo > 99) nCombo = 99;
		int nTwo = nCombo / 10;
		int nOne = nCombo % 10;
		if(nTwo > 0) {
			// Passing true includes inactive children, so every named child is reached.
			GUITexture[] ComboTex = m_ComboUI.GetComponentsInChildren<GUITexture>(true); 
			foreach(GUITexture Tex in ComboTex) {
				if(Tex.name.Equals("Combo")) {
					Tex.gameObject.GetComponent<CUIColor>().SetAlpha(1.0f);
				}
				else if(Tex.name.Equals("Combo_Left")) {
					Tex.texture = m_texNumber[nTwo];
					Tex.gameObject.GetComponent<CUIColor>().SetAlpha(1.0f);
				}
				else if(Tex.name.Equals("Combo_Right")) {
					Tex.texture = m_texNumber[nOne];
					Tex.gameObject.GetComponent<CUIColor>().SetAlpha(1.0f);
				}
				else {
					// Any child with another name, Combo_Center included in this branch, is
					// switched off.
					Tex.gameObject.SetActiveRecursively(false);
				}
			}
		}
		else {
		
			GUITexture[] ComboTex = m_ComboUI.GetComponentsInChildren<GUITexture>(true); 
			foreach(GUITexture Tex in ComboTex) {
				if(Tex.name.Equals("Combo")) {
					Tex.gameObject.GetComponent<CUIColor>().SetAlpha(1.0f);
				}
				else if(Tex.name.Equals("Combo_Center")) {
					Tex.texture = m_texNumber[nOne];
					Tex.gameObject.GetComponent<CUIColor>().SetAlpha(1.0f);
				}
				else {
					Tex.gameObject.SetActiveRecursively(false);
				}
			}
		}
	}

	private IEnumerator ComboUI() {
		CUIScale uiScale = m_ComboUI.GetComponent<CUIScale>();
		CUIColor uiColor = m_ComboUI.GetComponent<CUIColor>();
	
		uiColor.SetAlpha(1.0f);
		// Pulses to 1.5x over 0.3 s and back over 0.2 s without hiding the object.
		uiScale.ScaleChange(uiScale.GetBaseScale(), uiScale.GetBaseScale() * 1.5f, 0.3f);
		yield return new WaitForSeconds(0.3f);

		uiScale.ScaleChange(uiScale.GetBaseScale() * 1.5f, uiScale.GetBaseScale(), 0.2f);
		yield return new WaitForSeconds(0.2f);
	}

	private void HideComboUI() {
		// Skips the fade when the counter is already hidden.
		if(!m_ComboUI.active) return;
		StopCoroutine("HideCombo");
		StartCoroutine("HideCombo");
	}

	private IEnumerator HideCombo() {

		// Without the true flag only active children are found, so digits switched off by
		// ShowComboUI are not faded.
		GUITexture[] guiTex = m_ComboUI.GetComponentsInChildren<GUITexture>();
		foreach(GUITexture tex in guiTex) {
			tex.GetComponent<CUIColor>().FadeOut(0.5f);
		}
		yield return new WaitForSeconds(0.5f);
		
		m_ComboUI.SetActiveRecursively( false );
	}

}
