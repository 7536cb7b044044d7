/*
 * Runs the in-game menu. Escape or the app being suspended leads either to pausing or, once
 * paused, to the quit popup. Pause and resume slide every CUIPosition child by m_v3MoveOffSet and
 * show or hide the blind overlay. The shared static fields CGameManager.m_eGameState and
 * m_ePrevGameState hold what state to return to. The popups retarget the BT_Accept button's
 * message to the name of ReStart or Quit. The option toggles keep the On/Off textures matched with
 * the CSoundManager flags and save when the option popup closes.
 */
using UnityEngine;

internal class CMenuUIManager : MonoBehaviour {

	public GameObject		m_PauseBlind;
	
	public GameObject		m_PopUp;

	public GameObject		m_PopUpOption;
		
	public Texture2D		m_texPause;
	public Texture2D 		m_texResume;
	public Texture2D		m_texOn;
	public Texture2D 		m_texOff;
	
	public Vector3			m_v3MoveOffSet			= new Vector3();
	
	private GameObject 		m_SoundManager;
	
	private void Awake ()
	{
		m_SoundManager = GameObject.Find( "SoundManager" );
		
		// Passing true includes inactive children, so the textures are set even while the option
		// popup is hidden. With BGM on, BGM_On shows m_texOn and BGM_Off shows m_texOff; the Sound
		// pair follows the same rule.
		GUITexture[] arrBT = m_PopUpOption.GetComponentsInChildren<GUITexture>( true );
		foreach( GUITexture gui in arrBT )
		{
			if( gui.name == "BGM_On" )		{	gui.texture = ( m_SoundManager.GetComponent<CSoundManager>().m_isBGM_On ? m_texOn : m_texOff );		}
			else if( gui.name == "BGM_Off" )	{	gui.texture = ( m_SoundManager.GetComponent<CSoundManager>().m_isBGM_On ? m_texOff : m_texOn );	}
			else if( gui.name == "Sound_On" )		{	gui.texture = ( m_SoundManager.GetComponent<CSoundManager>().m_isSound_On ? m_texOn : m_texOff );		}
			else if( gui.name == "Sound_Off" )	{	gui.texture = ( m_SoundManager.GetComponent<CSoundManager>().m_isSound_On ? m_texOff : m_texOn );		}
		}
		
	}
	
	void Start ()
	{
		
	}
	
	void Update ()
	{
		if( Input.GetKeyUp( KeyCode.Escape ) )
		{
			// Escape is ignored while CLodingUIManager has a load in progress.
			if( null != CLodingUIManager.m_LodingProcess )	{	return;	}
			
			// When paused with the option popup closed, Escape asks to quit. With the option popup
			// open, it reaches PauseGame, which returns at once because the state is already
			// PAUSE.
			if( eGAME_STATE.PAUSE == CGameManager.m_eGameState && m_PopUpOption.active == false)
			{	
				BT_Quit();
			}
			else if( eGAME_STATE.SCORE != CGameManager.m_eGameState )
			{
				PauseGame();
			}
		}
	}
	
	/// <summary>
	/// Suspending the app pauses under the same guards as Escape.
	/// </summary>
	void OnApplicationPause( bool isPause )
	{
		if( isPause )
		{
			PauseGame();
		}
	}
	
	void PauseGame()
	{
		// States whose integer value is below 3 are never paused, nor is a game that is already
		// paused.
		if( 3 > (int)CGameManager.m_eGameState  || eGAME_STATE.PAUSE == CGameManager.m_eGameState)	{	return;	}
		
		// The previous state is stored so ResumeGame can restore it.
		CGameManager.m_ePrevGameState	= CGameManager.m_eGameState;
		CGameManager.m_eGameState		= eGAME_STATE.PAUSE;
		
		CUIPosition[] arrBT = GetComponentsInChildren<CUIPosition>( true );
		foreach( CUIPosition gui in arrBT )
		{
			// A button away from its base position is still sliding, so the pause is refused: the
			// state goes back and the buttons are left where they are.
			if( gui.GetBasePosition() != gui.m_v3Position )
			{
				CGameManager.m_eGameState = CGameManager.m_ePrevGameState;
				return;
			}
			
			if( gui.name == "BT_Pause" )
			{
				gui.guiTexture.texture = m_texResume;
			}
			else if( gui.name == "BT_PauseDummy" )
			{
				gui.GetComponent<CUIBase>().m_szMessage = "ResumeGame";
			}
			
			// Example: base (0.9, 0.9) with offset (0, -0.2) moves from (0.9, 0.9) to (0.9, 0.7)
			// over 0.30. The z value is dropped.
			Vector2 v2From = new Vector2( gui.GetBasePosition().x, gui.GetBasePosition().y );
			Vector2 v2To = new Vector2( gui.GetBasePosition().x + m_v3MoveOffSet.x, gui.GetBasePosition().y + m_v3MoveOffSet.y );
			gui.Move( v2From, v2To, 0.30f );
		}
		
		// The blind fades in over the same 0.30 as the button slide.
		m_PauseBlind.SetActiveRecursively( true );
		m_PauseBlind.SendMessage( "FadeIn", 0.30f );
	}
	
	void ResumeGame()
	{
		// The state is restored first. The loop sets it back to PAUSE if any button is not yet in
		// its paused position.
		CGameManager.m_eGameState = CGameManager.m_ePrevGameState;
		
		CUIPosition[] arrBT = GetComponentsInChildren<CUIPosition>( true );
		foreach( CUIPosition gui in arrBT )
		{
			// Resume expects each button to sit at base plus m_v3MoveOffSet. The check compares
			// the full Vector3, z included. A button still sliding in refuses the resume, and the
			// game stays paused.
			if( gui.GetBasePosition() != gui.m_v3Position - m_v3MoveOffSet )
			{
				CGameManager.m_eGameState = eGAME_STATE.PAUSE;
				return;
			}
			
			if( gui.name == "BT_Pause" )
			{
				gui.guiTexture.texture = m_texPause;
			}
			else if( gui.name == "BT_PauseDummy" )
			{
				gui.GetComponent<CUIBase>().m_szMessage = "PauseGame";
			}
			
			// This reverses the pause slide, from base plus offset back to base.
			Vector2 v2From = new Vector2( gui.GetBasePosition().x + m_v3MoveOffSet.x, gui.GetBasePosition().y + m_v3MoveOffSet.y );
			Vector2 v2To = new Vector2( gui.GetBasePosition().x, gui.GetBasePosition().y );
			gui.Move( v2From, v2To, 0.30f );
		}
		
		// Alpha is zeroed before the blind is hidden, so it is transparent the next time it is
		// activated.
		m_PauseBlind.SendMessage( "SetAlpha", 0.00f );
		m_PauseBlind.SetActiveRecursively( false );
	}
	
	void BT_Option ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		m_PopUpOption.SetActiveRecursively( true );
	}
	
	void BT_ReStart ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		m_PopUp.SetActiveRecursively( true );
		// The text is chosen by the language flag in CLodingUIManager.
		m_PopUp.GetComponentInChildren<GUIText>().text = (CLodingUIManager.m_isEnglish) ? Define.MESSAGE_ENG_02 : Define.MESSAGE_KOR_02;
		
		CUIBase[] arrBT = m_PopUp.GetComponentsInChildren<CUIBase>();
		foreach( CUIBase msg in arrBT )
		{
			// Only the first BT_Accept found is retargeted. Without the true argument, inactive
			// children are skipped, but the popup was just activated.
			if( msg.name == "BT_Accept" )
			{
				msg.m_szMessage = "ReStart";
				break;
			}
		}
	}
	
	void BT_Quit ()
	{
		// An open popup blocks a second quit request, so repeated Escape neither replays the click
		// nor overwrites a pending restart prompt.
		if( m_PopUp.active )	{	return;	}
		
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		m_PopUp.SetActiveRecursively( true );
		m_PopUp.GetComponentInChildren<GUIText>().text = (CLodingUIManager.m_isEnglish) ? Define.MESSAGE_ENG_03 : Define.MESSAGE_KOR_03;
		
		CUIBase[] arrBT = m_PopUp.GetComponentsInChildren<CUIBase>();
		foreach( CUIBase msg in arrBT )
		{
			if( msg.name == "BT_Accept" )
			{
				msg.m_szMessage = "Quit";
				break;
			}
		}
	}
	
	void ReStart ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		// The async load is handed to CLodingUIManager, whose m_LodingProcess then blocks Escape
		// in Update.
		CLodingUIManager.LodingProcess( Application.LoadLevelAsync ( "GameScene" ) );
	}
	
	void Quit ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		CLodingUIManager.LodingProcess( Application.LoadLevelAsync ( "TitleScene" ) );
	}
	
	void Result ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		
		// Result is forwarded to the object named GameManager and is dropped if none exists.
		GameObject go = GameObject.Find( "GameManager" );
		if( null != go )	{	go.SendMessage( "Result" );}
	}
	
	void BT_PopUpCancle ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		m_PopUp.SetActiveRecursively( false );
	}
	
	void CloseOption ()
	{
		if( null != m_SoundManager )
		{
			m_SoundManager.GetComponent<CSoundManager>().PlaySound( Define.SOUND_CLICK_01 );
		}
		
		m_PopUpOption.SetActiveRecursively( false );
		// Settings are saved only when the option popup closes, not on each toggle.
		CXMLManager.SaveData();
	}
	
	void BGM_On ()
	{
		// Each toggle sets both buttons of its pair so their textures stay opposite.
		GUITexture[] arrBT = m_PopUpOption.GetComponentsInChildren<GUITexture>( true );
		foreach( GUITexture gui in arrBT )
		{
			if( gui.name == "BGM_On" )
			{
				gui.texture = m_texOn;
			}
			else if( gui.name == "BGM_Off" )
			{
				gui.texture = m_texOff;
			}
		}
		
		// Unlike the click sounds, this call has no null check, so SoundManager must exist.
		m_SoundManager.GetComponent<CSoundManager>().BGM_On();
	}
	
	void BGM_Off ()
	{
		GUITexture[] arrBT = m_PopUpOption.GetComponentsInChildren<GUITexture>( true );
		foreach( GUITexture gui in arrBT )
		{
			if( gui.name == "BGM_On" )
			{
				gui.texture = m_texOff;
			}
			else if( gui.name == "BGM_Off" )
			{
				gui.texture = m_texOn;
			}
		}
		
		m_SoundManager.GetComponent<CSoundManager>().BGM_Off();
	}
	
	void Sound_On ()
	{
		GUITexture[] arrBT = m_PopUpOption.GetComponentsInChildren<GUITexture>( true );
		foreach( GUITexture gui in arrBT )
		{
			if( gui.name == "Sound_On" )
			{
				gui.texture = m_texOn;
			}
			else if( gui.name == "Sound_Off" )
			{
				gui.texture = m_texOff;
			}
		}
		
		m_SoundManager.GetComponent<CSoundManager>().Sound_On();
	}
	
	void Sound_Off ()
	{
		GUITexture[] arrBT = m_PopUpOption.GetComponentsInChildren<GUITexture>( true );
		foreach( GUITexture gui in arrBT )
		{
			if( gui.name == "Sound_On" )
			{
				gui.texture = m_texOff;
			}
			else if( gui.name == "Sound_Off" )
			{
				gui.texture = m_texOn;
			}
		}
		
		m_SoundManager.GetComponent<CSoundManager>().Sound_Off();
	}
}
