/*
 * Drives a ranking screen that shows 20 rows at a time from one of four sources: the locally saved
 * list, or the daily, country or world lists received from a server. Category buttons show a
 * waiting popup and start a coroutine. That coroutine either redraws from a list already marked
 * complete, or connects, logs in, sends the best local record, requests the list and polls until
 * it is complete. Server data arrives through the RankList, Complate and MyRank methods, which
 * fill the lists, set the completion flags and update the own-rank records the coroutines poll.
 * Swipes or page buttons set a page request that Update applies through ChangeRankPage. Awake must
 * build the flag textures before any row is drawn, since SetRanking falls back to the first one.
 */
using UnityEngine;
using System.Collections;

internal class CRankingUIManager : MonoBehaviour
{
	/// <summary>
	/// One row object per visible rank; indexes 0 to 19 are used everywhere, so at least 20 entries
	/// are required.
	/// </summary>
	public GameObject[]		m_RankText;
	
	public GameObject		m_NoAdUI;
	
	public GameObject		m_CategorySelect;

	public GameObject		m_MyRankText;
	public GameObject		m_MyRankImage;
	
	public GameObject		m_PopUp;
	
	public Texture2D		m_texTotalNation;
	/// <summary>
	/// Whatever is assigned in the inspector is replaced in Awake by textures cut from
	/// m_texTotalNation.
	/// </summary>
	public Texture2D[]		m_texNation;
	
	/// <summary>
	/// Server lists built up chunk by chunk by the RankList methods; they persist across category
	/// switches, so a completed list is reused without a new request.
	/// </summary>
	private ArrayList		m_vecRanking_Daily;
	private ArrayList		m_vecRanking_Country;
	private ArrayList		m_vecRanking_World;
	
	/// <summary>
	/// Set by the Complate methods once a list holds the announced total; the coroutines poll these
	/// and take the cached path when they are already true.
	/// </summary>
	private bool			m_isComplateRankDaily;
	private bool			m_isComplateRankCountry;
	private bool			m_isComplateRankWorld;
	
	/// <summary>
	/// Zero-based page of 20 rows; Update keeps it between 0 and 4, so at most 100 entries can be
	/// paged through.
	/// </summary>
	private byte			m_bRankPage;
	
	/// <summary>
	/// Own-rank records, created lazily from the last used local data; a rank of 0 means no rank
	/// has arrived yet.
	/// </summary>
	private CSaveData		m_MyRank_Country;
	private CSaveData		m_MyRank_World;
	
	private eRANKING_STATE	m_eRankingState;
	
	private ePAGE_STATE		m_ePageState;
	
	/// <summary>
	/// Swipe tracking: touch-down position, touch-up position and time since touch-down.
	/// </summary>
	private Vector2			m_v2DownPos;
	private Vector2			m_v2UpPos;
	private float			m_fInputTime;
	
	
	void Awake()
	{
		m_vecRanking_Daily	= new ArrayList();
		m_vecRanking_Country	= new ArrayList();
		m_vecRanking_World	= new ArrayList();
		
		m_isComplateRankDaily = false;
		m_isComplateRankCountry = false;
		m_isComplateRankWorld = false;
		
		m_bRankPage = 0;
		
		m_MyRank_Country = null;
		m_MyRank_World = null;
		
		m_eRankingState = eRANKING_STATE.LOCAL;
		
		m_ePageState = ePAGE_STATE.NONE;	
		
		m_v2DownPos = Vector2.zero;
		m_v2UpPos = Vector2.zero;
		m_fInputTime = 0.0f;
		
		// The sound manager is optional; without it the screen simply plays no music.
		GameObject go = GameObject.Find("SoundManager");
		if(go != null)	go.GetComponent<CSoundManager>().PlayBGM(Define.BGM_RESULT);
		
		// When this flag is false the NoAd UI is shown and the own-rank widgets start hidden; the
		// same flag gates every server request below.
		if(CLodingUIManager.m_isNoAD == false){
			m_NoAdUI.SetActiveRecursively(true);
			m_MyRankText.SetActiveRecursively(false);
			m_MyRankImage.SetActiveRecursively(false);
		}
		
		// Must run before Start, because SetRanking reads m_texNation[0] even for rows without a
		// flag.
		CreateNationTexture();	
	}
	
	void Start()
	{
		// Draws the first page of the local list; local rows get no flag texture.
		for(int i=0; i<20; ++i)
			SetRanking(m_RankText[i], CXMLManager.GetSaveData(i), i+1);
		
		CADMobManager.EnableAds();
	}
	
	void Update()
	{
		// The Escape key leaves the screen just like the accept button.
		if(Input.GetKeyUp(KeyCode.Escape))	AcceptButton();
		
		CheckInput();
		
		// A page request is consumed here once per frame; if the target page has no data,
		// ChangeRankPage returns false and the index is restored, so the display never moves to an
		// empty page.
		if(m_ePageState == ePAGE_STATE.NEXT){
			if(m_bRankPage < 4){
				m_bRankPage++;
				if(ChangeRankPage() == false)	m_bRankPage--;	
			}
			m_ePageState = ePAGE_STATE.NONE;	
		}
		else if(m_ePageState == ePAGE_STATE.PREV){
			if(m_bRankPage > 0){
				m_bRankPage--;
				if(ChangeRankPage() == false)	m_bRankPage++;	
			}
			m_ePageState = ePAGE_STATE.NONE;	
		}
	}
	
	void CheckInput()
	{	
		// The timer keeps running every frame, even while the popup blocks input, and is zeroed
		// only when a touch begins.
		m_fInputTime += Time.deltaTime;
		
		// While the waiting or error popup is shown, swipes are ignored.
		if(m_PopUp.active == true)	return;
		
		if(Input.touchCount == 0)	return;
		
		if(Input.GetTouch(0).phase == TouchPhase.Began){
			m_v2DownPos = Input.GetTouch(0).position;
			
			m_fInputTime = 0.0f;
		}
		else if(Input.GetTouch(0).phase == TouchPhase.Ended){
			m_v2UpPos = Input.GetTouch(0).position;
			
			Vector2 v2Tmp = m_v2UpPos - m_v2DownPos;
			// A swipe counts only when it ends within half a second and moves more than 50 pixels
			// horizontally; for example, a move from x 300 to x 200 gives -100, which requests the
			// next page.
			if(m_fInputTime < 0.5f && Mathf.Abs(v2Tmp.x) > 50.0f){
				if(v2Tmp.x < 0.0f)	m_ePageState = ePAGE_STATE.NEXT;
				else				m_ePageState = ePAGE_STATE.PREV;
			}
		}
	}
	
	void NextPage()//NGUI Event Call
	{
		m_ePageState = ePAGE_STATE.NEXT;
	}
	
	void PrevPage()//NGUI Event Call
	{
		m_ePageState = ePAGE_STATE.PREV;
	}
	
	/// <summary>
	/// Redraws the 20 rows for m_bRankPage from the list of the current category and returns false,
	/// drawing nothing, when that page has no data.
	/// </summary>
	bool ChangeRankPage()
	{
		ArrayList vecRanking = null;
		
		switch(m_eRankingState)
		{	
		case eRANKING_STATE.LOCAL:
			vecRanking = CXMLManager.GetSaveDataList();
			break;
			
		case eRANKING_STATE.DAILY:
			vecRanking = m_vecRanking_Daily;
			break;	
			
		case eRANKING_STATE.COUNTRY:
			vecRanking = m_vecRanking_Country;
			break;	
			
		case eRANKING_STATE.WORLD:
			vecRanking = m_vecRanking_World;
			break;	
		}
		
		// Example: with 45 entries, page 2 starts at 40 and is accepted, while page 3 starts at 60
		// and 45 <= 60, so it is refused.
		if(vecRanking.Count <= m_bRankPage*20)	return false;	
		// An entry with phone ID 0 counts as an empty slot, so a page whose first entry is empty
		// is refused.
		if(((CSaveData)vecRanking[m_bRankPage*20]).m_nPhoneID == 0)	return false;	
		
		int	nStart = m_bRankPage*20;
		// nMax is clamped to the list size; with 45 entries and page 2 it is 45, filling rows 41
		// to 45.
		int	nMax = vecRanking.Count >= nStart+20 ? nStart+20 : vecRanking.Count;	
		
		for(int i=nStart; i<nMax; ++i){
			CSaveData data = ((CSaveData)vecRanking[i]);
			
			// Local entries never show a flag, and a nation code at or beyond the texture count
			// also yields no flag.
			Texture2D tex = m_texNation.Length <= data.m_dwNationCode || m_eRankingState == eRANKING_STATE.LOCAL ? null : m_texNation[data.m_dwNationCode];
			SetRanking(m_RankText[i-nStart], data, i+1, tex);
		}

		// Remaining rows are blanked but keep their rank numbers; in the example above, rows 46 to
		// 60.
		for(int i=nMax; i<nStart+20; ++i)
			SetRanking(m_RankText[i-nStart], null, i+1);
	
		return true;	
	}
	
	/// <summary>
	/// Cuts 55 flags out of one atlas laid out in rows of 10 cells, each 21 by 14 pixels, with a
	/// 2-pixel gap before every cell.
	/// </summary>
	void CreateNationTexture()
	{
		int nNationCnt = 55;
		int	nNationWidth = 10;
		
		m_texNation = new Texture2D[nNationCnt];
		
		for(int i=0; i<nNationCnt; ++i){
			Texture2D tex = new Texture2D(21, 14);
			
			int nNationHeight = i/nNationWidth;
			int nAddWidth = i%nNationWidth;
			
			int nSX = nAddWidth*tex.width+(nAddWidth+1)*2;
			// Unity counts pixel rows from the bottom, so atlas rows are measured down from the
			// top. Example: i = 12 gives atlas row 1 and column 2, so nSX = 2*21 + 3*2 = 48 and
			// nSY = height - 2*(2+14) = height - 32.
			int nSY = m_texTotalNation.height-(nNationHeight+1)*(2+tex.height);
			
			Color[] color = m_texTotalNation.GetPixels(nSX, nSY, tex.width, tex.height);
			
			tex.SetPixels(color);
			tex.Apply();
			
			m_texNation[i] = tex;
		}	
	}
	
	/// <summary>
	/// Fills one row by child name. A null entry, or one with phone ID 0, leaves level, name and
	/// score empty but still shows the rank number.
	/// </summary>
	void SetRanking(GameObject go, CSaveData data, int nRank, Texture2D tex = null)
	{
		go.SetActiveRecursively(true);
		
		GUIText[] texts = go.GetComponentsInChildren<GUIText>();
		
		foreach(GUIText text in texts){
			if(text.name == "Level")	text.text = data == null || data.m_nPhoneID == 0 ? string.Empty : data.m_bLevel.ToString();
			else if(text.name == "Name")	text.text = data == null || data.m_nPhoneID == 0 ? string.Empty : data.m_szName;
			else if(text.name == "Score")	text.text = data == null || data.m_nPhoneID == 0 ? string.Empty : data.m_nScore.ToString();
			else if(text.name == "Rank")	text.text = nRank.ToString();
		}
		
		// With no flag, the texture component is disabled and given the first flag only as a
		// placeholder.
		go.GetComponentInChildren<GUITexture>().enabled = tex == null ? false : true;
		go.GetComponentInChildren<GUITexture>().texture = tex == null ? m_texNation[0] : tex;
	}
	
	void AcceptButton()//NGUI Event Call
	{
		// Ignored while a scene load is already running, so repeated presses start only one load.
		if(CLodingUIManager.m_LodingProcess != null)	return;
		
		GameObject go = GameObject.Find("SoundManager");
		if(go != null)	go.GetComponent<CSoundManager>().PlaySound(Define.SOUND_CLICK_01, 0.0f, 0.0f, 1.0f);

		CADMobManager.DisableAds();	
		
		// Ads are disabled before the asynchronous load of the title scene starts.
		CLodingUIManager.LodingProcess(Application.LoadLevelAsync("TitleScene"));
	}
	
	void Category_Local()//NGUI Event Call
	{
		// Local data is always at hand, so switching back redraws immediately, without the popup
		// or a coroutine.
		if(m_eRankingState == eRANKING_STATE.LOCAL)	return;	
		
		m_eRankingState = eRANKING_STATE.LOCAL;
		m_bRankPage = 0;
		
		// Each category moves the selection marker to its own x position: 80 local, 160 daily, 240
		// country and 320 world.
		m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 80.0f;
		m_MyRankText.SetActiveRecursively(false);
		m_MyRankImage.SetActiveRecursively(false);
		
		for(int i=0; i<20; ++i)
			SetRanking(m_RankText[i], CXMLManager.GetSaveData(i), i+1);
	}
	
	void Category_Daliy()//NGUI Event Call
	{
		if(m_eRankingState == eRANKING_STATE.DAILY)	return;
		
		// The popup shows the waiting message and blocks swipes until the coroutine hides it or
		// ConnectServerFail does.
		m_PopUp.SetActiveRecursively(true);
		
		GUIText[] texts = m_PopUp.GetComponentsInChildren<GUIText>(true);
		
		foreach(GUIText text in texts){
			if(text.name == "Text")
				text.text = CLodingUIManager.m_isEnglish == true ? Define.MESSAGE_ENG_06 : Define.MESSAGE_KOR_06;
		}
		
		// The coroutine is started by name. The state changes only when the list is shown, so a
		// failed request leaves the previous category in place.
		StartCoroutine("DailyRankingReq");
	}
	
	void Category_Country()//NGUI Event Call
	{
		if(m_eRankingState == eRANKING_STATE.COUNTRY)	return;
		
		m_PopUp.SetActiveRecursively(true);
		
		GUIText[] texts = m_PopUp.GetComponentsInChildren<GUIText>(true);
		
		foreach(GUIText text in texts){
			if(text.name == "Text")
				text.text = CLodingUIManager.m_isEnglish == true ? Define.MESSAGE_ENG_06 : Define.MESSAGE_KOR_06;
		}
		
		StartCoroutine("CountryRankingReq");
	}
	
	void Category_Global()//NGUI Event Call
	{
		if(m_eRankingState == eRANKING_STATE.WORLD)	return;

		m_PopUp.SetActiveRecursively(true);
		
		GUIText[] texts = m_PopUp.GetComponentsInChildren<GUIText>(true);
		
		foreach(GUIText text in texts){
			if(text.name == "Text")
				text.text = CLodingUIManager.m_isEnglish == true ? Define.MESSAGE_ENG_06 : Define.MESSAGE_KOR_06;
		}
		
		StartCoroutine("WorldRankingReq");
	}
	
	/// <summary>
	/// Copies level, score and rank from server data into the own-rank record; the name stays the
	/// one from the last used local data.
	/// </summary>
	void MyRank_Country(CSaveData saveData)
	{
		if(m_MyRank_Country == null)	m_MyRank_Country = CXMLManager.GetLastUseData();
		
		m_MyRank_Country.m_bLevel = saveData.m_bLevel;
		m_MyRank_Country.m_nScore = saveData.m_nScore;
		m_MyRank_Country.m_nRank = saveData.m_nRank;
	}	
	
	void MyRank_World(CSaveData saveData)
	{
		if(m_MyRank_World == null)	m_MyRank_World = CXMLManager.GetLastUseData();
		
		m_MyRank_World.m_bLevel = saveData.m_bLevel;
		m_MyRank_World.m_nScore = saveData.m_nScore;
		m_MyRank_World.m_nRank = saveData.m_nRank;
	}	

	
	void RankList_Daily(ArrayList vecList)
	{
		// Expects at least one entry, since it reads the first. A chunk starting at rank 1 begins
		// a fresh list, so a repeated download replaces the old one instead of appending to it.
		CSaveData data = (CSaveData)vecList[0];
		if(data.m_nRank == 1)	m_vecRanking_Daily.Clear();
		
		m_vecRanking_Daily.AddRange(vecList);
	}
	
	void RankList_Country(ArrayList vecList)
	{
		CSaveData data = (CSaveData)vecList[0];
		if(data.m_nRank == 1)	m_vecRanking_Country.Clear();
		
		m_vecRanking_Country.AddRange(vecList);
	}
	
	void RankList_World(ArrayList vecList)
	{
		CSaveData data = (CSaveData)vecList[0];
		if(data.m_nRank == 1)	m_vecRanking_World.Clear();
		
		m_vecRanking_World.AddRange(vecList);
	}
	
	void ComplateRankDaily(ushort wTotalCount)
	{
		// Marks the list complete only once the received entries reach the announced total; for
		// example, 40 received of 50 leaves it incomplete.
		if(m_vecRanking_Daily.Count >= wTotalCount)	m_isComplateRankDaily = true;	
	}
	
	void ComplateRankCountry(ushort wTotalCount)
	{
		if(m_vecRanking_Country.Count >= wTotalCount)	m_isComplateRankCountry = true;	
	}
	
	void ComplateRankWorld(ushort wTotalCount)
	{
		if(m_vecRanking_World.Count >= wTotalCount)	m_isComplateRankWorld = true;	
	}

	/// <summary>
	/// Replaces the waiting text with the failure message and keeps it up for one second before
	/// hiding the popup.
	/// </summary>
	void ConnectServerFail()
	{
		GUIText[] texts = m_PopUp.GetComponentsInChildren<GUIText>(true);
		
		foreach(GUIText text in texts){
			if(text.name == "Text")
				text.text = CLodingUIManager.m_isEnglish == true ? Define.MESSAGE_ENG_07 : Define.MESSAGE_KOR_07;
		}
		
		Invoke("HidePopUp", 1.0f);
	}
	
	void HidePopUp()
	{
		m_PopUp.SetActiveRecursively(false);
	}
	
	IEnumerator DailyRankingReq()
	{
		// A list completed earlier is redrawn from memory with no server traffic. The daily view
		// never shows an own rank, so those widgets are hidden.
		if(m_isComplateRankDaily == true){
			int	nCount = m_vecRanking_Daily.Count >= 20 ? 20 : m_vecRanking_Daily.Count;	
			
			for(int i=0; i<nCount; ++i){
				CSaveData data = (CSaveData)m_vecRanking_Daily[i];
				
				Texture2D tex = m_texNation.Length <= data.m_dwNationCode ? null : m_texNation[data.m_dwNationCode];
				SetRanking(m_RankText[i], data, i+1, tex);
			}
			
			for(int i=nCount; i<20; ++i)
				SetRanking(m_RankText[i], null, i+1);
			
			m_MyRankText.SetActiveRecursively(false);
			m_MyRankImage.SetActiveRecursively(false);
			
			m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 160.0f;	
			m_PopUp.SetActiveRecursively(false);
					
			m_eRankingState = eRANKING_STATE.DAILY;
			m_bRankPage = 0;
			
			yield break;
		}

		// When the flag is true and no completed list exists, the coroutine does nothing further.
		if(CLodingUIManager.m_isNoAD == false){
			
			// In the editor, a fixed identifier replaces the device's unique identifier.
			string szIdentifier = Application.isEditor == true ? "zenberex" : SystemInfo.deviceUniqueIdentifier;
			
			// Connects only if not already connected, and stops at once if the connection attempt
			// fails.
			if(NetManager.m_isConnect == false && NetManager._ServerConnect() == false){	
				Debug.Log("NetManager.m_isConnect false");
				ConnectServerFail();
				yield break;	
			}
			
			// A one-second pause comes between connecting and the login request.
			yield return new WaitForSeconds(1.0f);
			
			if(NetManager.m_isLogIn == false && NetManager._ConnectReq(1, szIdentifier) == false){
				Debug.Log("NetManager.m_isLogIn false");
				ConnectServerFail();
				yield break;
			}
			
			// Each pass adds at least 0.5 plus the frame time, so this poll gives up after at most
			// 30 passes, about 15 seconds.
			float fTime = 0.0f;
			while(fTime < 15.0f){
				yield return new WaitForSeconds(0.5f);
			
				fTime += 0.5f;
				fTime += Time.deltaTime;
				
				if(NetManager.m_isLogIn == true){
					string szNation = Application.platform == RuntimePlatform.Android ? CADMobManager.GetCountry() : "KR";
					// An unknown country maps to -1, which the unchecked cast turns into
					// 4294967295. That code is beyond the flag count, so such entries get no flag.
					uint dwNationCode = (uint)(CLodingUIManager.m_mapNationCode.ContainsKey(szNation) ? (int)CLodingUIManager.m_mapNationCode[szNation] : -1);
					
					// The best local record (slot 0) is sent before the list request; its result
					// is ignored.
					CSaveData saveData = CXMLManager.GetSaveData(0);
					if(NetManager._GameRecordReq(1, saveData.m_szName, (uint)saveData.m_nScore, saveData.m_bLevel, szNation, dwNationCode) == false){}
					
					if(NetManager._RankListReq(3, dwNationCode) == false){
						ConnectServerFail();					
						yield break;
					}
					
					break;
				}
			}
			
			// A second budget of about 15 seconds for the list to be marked complete by
			// ComplateRankDaily.
			fTime = 0.0f;
			while(fTime < 15.0f){
				yield return new WaitForSeconds(0.5f);
				
				fTime += 0.5f;
				fTime += Time.deltaTime;
				
				if(m_isComplateRankDaily == true){
					int	nCount = m_vecRanking_Daily.Count >= 20 ? 20 : m_vecRanking_Daily.Count;	
										
					for(int i=0; i<nCount; ++i){
						CSaveData data = (CSaveData)m_vecRanking_Daily[i];
						
						Texture2D tex = m_texNation.Length <= data.m_dwNationCode ? null : m_texNation[data.m_dwNationCode];
						SetRanking(m_RankText[i], data, i+1, tex);
					}
					
					for(int i=nCount; i<20; ++i)
						SetRanking(m_RankText[i], null, i+1);
					
					m_MyRankText.SetActiveRecursively(false);
					m_MyRankImage.SetActiveRecursively(false);
					
					m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 160.0f;	
					m_PopUp.SetActiveRecursively(false);
					
					// The page is reset only when the category actually changes.
					if(m_eRankingState != eRANKING_STATE.DAILY){		
						m_eRankingState = eRANKING_STATE.DAILY;
						
						m_bRankPage = 0;
					}
					
					yield break;	
				}
			}
			
			// Reached when the list has not completed in time, or when login never arrived and the
			// first loop simply ran out.
			ConnectServerFail();
		}
	}
	
	IEnumerator CountryRankingReq()
	{
		if(m_isComplateRankCountry == true){	
			int	nCount = m_vecRanking_Country.Count >= 20 ? 20 : m_vecRanking_Country.Count;	
			
			for(int i=0; i<nCount; ++i){
				CSaveData data = (CSaveData)m_vecRanking_Country[i];
				
				Texture2D tex = m_texNation.Length <= data.m_dwNationCode ? null : m_texNation[data.m_dwNationCode];
				SetRanking(m_RankText[i], data, i+1, tex);
			}
			
			for(int i=nCount; i<20; ++i)
				SetRanking(m_RankText[i], null, i+1);
			
			// The previous category's own rank is hidden first.
			m_MyRankText.SetActiveRecursively(false);
			m_MyRankImage.SetActiveRecursively(false);
			
			// The own rank appears only if a record exists and a nonzero rank has already arrived.
			if(m_MyRank_Country != null && m_MyRank_Country.m_nRank != 0){
				m_MyRankText.SetActiveRecursively(true);
				m_MyRankImage.SetActiveRecursively(true);
				
				GUIText[] texts = m_MyRankText.GetComponentsInChildren<GUIText>();
						
				foreach(GUIText text in texts){
					if(text.name == "Level")	text.text = m_MyRank_Country.m_bLevel.ToString();
					else if(text.name == "Name")	text.text = m_MyRank_Country.m_szName;
					else if(text.name == "Score")	text.text = m_MyRank_Country.m_nScore.ToString();
					else if(text.name == "Rank")	text.text = m_MyRank_Country.m_nRank.ToString();
				}
			}
			
			m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 240.0f;	
			m_PopUp.SetActiveRecursively(false);
					
			m_eRankingState = eRANKING_STATE.COUNTRY;
			m_bRankPage = 0;
			
			yield break;
		}
		
		if(CLodingUIManager.m_isNoAD == false){
			
			string szIdentifier = Application.isEditor == true ? "zenberex" : SystemInfo.deviceUniqueIdentifier;
			
			if(NetManager.m_isConnect == false && NetManager._ServerConnect() == false){	
				Debug.Log("NetManager.m_isConnect false");
				ConnectServerFail();
				yield break;	
			}	
			
			yield return new WaitForSeconds(1.0f);
			
			if(NetManager.m_isLogIn == false && NetManager._ConnectReq(1, szIdentifier) == false){
				Debug.Log("NetManager.m_isLogIn false");
				ConnectServerFail();
				yield break;
			}
			
			float fTime = 0.0f;
			while(fTime < 15.0f){
				yield return new WaitForSeconds(0.5f);
			
				fTime += 0.5f;
				fTime += Time.deltaTime;
				
				if(NetManager.m_isLogIn == true){
					string szNation = Application.platform == RuntimePlatform.Android ? CADMobManager.GetCountry() : "KR";
					uint dwNationCode = (uint)(CLodingUIManager.m_mapNationCode.ContainsKey(szNation) ? (int)CLodingUIManager.m_mapNationCode[szNation] : -1);
					
					CSaveData saveData = CXMLManager.GetSaveData(0);
					if(NetManager._GameRecordReq(1, saveData.m_szName, (uint)saveData.m_nScore, saveData.m_bLevel, szNation, dwNationCode) == false){}

					// Same sequence as the daily request, but it also asks once for the player's
					// own country rank.
					if(NetManager._RankListReq(1, dwNationCode) == false){
						ConnectServerFail();					
						yield break;
					}
					
					// The own-rank record is created only once per screen. The follow-up request
					// is sent only for a saved entry with a nonzero phone ID, and its answer lands
					// in MyRank_Country.
					if(m_MyRank_Country == null){
						m_MyRank_Country = CXMLManager.GetLastUseData();
						
						if(m_MyRank_Country.m_nPhoneID != 0 && NetManager._GameRecordReq(0, m_MyRank_Country.m_szName, 0, 0, string.Empty, dwNationCode) == false){}
					}
					
					break;
				}
			}
			
			fTime = 0.0f;
			while(fTime < 15.0f){
				yield return new WaitForSeconds(0.5f);
				
				fTime += 0.5f;
				fTime += Time.deltaTime;
				
				if(m_isComplateRankCountry == true){
					int	nCount = m_vecRanking_Country.Count >= 20 ? 20 : m_vecRanking_Country.Count;	

					for(int i=0; i<nCount; ++i){
						CSaveData data = (CSaveData)m_vecRanking_Country[i];
						
						Texture2D tex = m_texNation.Length <= data.m_dwNationCode ? null : m_texNation[data.m_dwNationCode];
						SetRanking(m_RankText[i], data, i+1, tex);
					}
					
					for(int i=nCount; i<20; ++i)
						SetRanking(m_RankText[i], null, i+1);

					// After the list arrives, this loop checks at most once, after half a second,
					// whether the own rank has come in. The list is shown either way, and the
					// previous category's own rank is hidden until then.
					m_MyRankText.SetActiveRecursively(false);
					m_MyRankImage.SetActiveRecursively(false);
					
					while(fTime < 15.0f){
						yield return new WaitForSeconds(0.5f);
					
						fTime += 0.5f;
						fTime += Time.deltaTime;
						
						// This reads m_MyRank_Country directly; the request step above creates the
						// record before this loop is reached.
						if(m_MyRank_Country.m_nRank != 0){
							m_MyRankText.SetActiveRecursively(true);
							m_MyRankImage.SetActiveRecursively(true);
							
							GUIText[] texts = m_MyRankText.GetComponentsInChildren<GUIText>();
						
							foreach(GUIText text in texts){
								if(text.name == "Level")	text.text = m_MyRank_Country.m_bLevel.ToString();
								else if(text.name == "Name")	text.text = m_MyRank_Country.m_szName;
								else if(text.name == "Score")	text.text = m_MyRank_Country.m_nScore.ToString();
								else if(text.name == "Rank")	text.text = m_MyRank_Country.m_nRank.ToString();
							}

							break;
						}
						
						break;
					}
									
					// The marker is moved and the popup hidden whether or not the own rank
					// arrived.
					m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 240.0f;	
					m_PopUp.SetActiveRecursively(false);
					
					if(m_eRankingState != eRANKING_STATE.COUNTRY){		
						m_eRankingState = eRANKING_STATE.COUNTRY;
						
						m_bRankPage = 0;
					}
					
					yield break;	
				}
			}
			
			ConnectServerFail();
		}
	}
	
	IEnumerator WorldRankingReq()
	{
		if(m_isComplateRankWorld == true){
			int	nCount = m_vecRanking_World.Count >= 20 ? 20 : m_vecRanking_World.Count;	
			
			for(int i=0; i<nCount; ++i){
				CSaveData data = (CSaveData)m_vecRanking_World[i];
				
				Texture2D tex = m_texNation.Length <= data.m_dwNationCode ? null : m_texNation[data.m_dwNationCode];
				SetRanking(m_RankText[i], data, i+1, tex);
			}
			
			for(int i=nCount; i<20; ++i)
				SetRanking(m_RankText[i], null, i+1);
			
			// The previous category's own rank is hidden first.
			m_MyRankText.SetActiveRecursively(false);
			m_MyRankImage.SetActiveRecursively(false);
			
			// As in the country view, the cached world own rank is shown only when it is nonzero.
			if(m_MyRank_World != null && m_MyRank_World.m_nRank != 0){
				m_MyRankText.SetActiveRecursively(true);
				m_MyRankImage.SetActiveRecursively(true);
				
				GUIText[] texts = m_MyRankText.GetComponentsInChildren<GUIText>();
						
				foreach(GUIText text in texts){
					if(text.name == "Level")	text.text = m_MyRank_World.m_bLevel.ToString();
					else if(text.name == "Name")	text.text = m_MyRank_World.m_szName;
					else if(text.name == "Score")	text.text = m_MyRank_World.m_nScore.ToString();
					else if(text.name == "Rank")	text.text = m_MyRank_World.m_nRank.ToString();
				}
			}
			
			m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 320.0f;	
			m_PopUp.SetActiveRecursively(false);
					
			m_eRankingState = eRANKING_STATE.WORLD;
			m_bRankPage = 0;
			
			yield break;
		}
		
		if(CLodingUIManager.m_isNoAD == false){
			
			string szIdentifier = Application.isEditor == true ? "zenberex" : SystemInfo.deviceUniqueIdentifier;
			
			if(NetManager.m_isConnect == false && NetManager._ServerConnect() == false){	
				Debug.Log("NetManager.m_isConnect false");
				ConnectServerFail();
				yield break;	
			}	
			
			yield return new WaitForSeconds(1.0f);
			
			if(NetManager.m_isLogIn == false && NetManager._ConnectReq(1, szIdentifier) == false){
				Debug.Log("NetManager.m_isLogIn false");
				ConnectServerFail();
				yield break;
			}
			
			float fTime = 0.0f;
			while(fTime < 15.0f){
				yield return new WaitForSeconds(0.5f);
			
				fTime += 0.5f;
				fTime += Time.deltaTime;
				
				if(NetManager.m_isLogIn == true){
					string szNation = Application.platform == RuntimePlatform.Android ? CADMobManager.GetCountry() : "KR";
					uint dwNationCode = (uint)(CLodingUIManager.m_mapNationCode.ContainsKey(szNation) ? (int)CLodingUIManager.m_mapNationCode[szNation] : -1);
					
					CSaveData saveData = CXMLManager.GetSaveData(0);
					if(NetManager._GameRecordReq(1, saveData.m_szName, (uint)saveData.m_nScore, saveData.m_bLevel, szNation, dwNationCode) == false){}
					
					if(NetManager._RankListReq(2, dwNationCode) == false){
						ConnectServerFail();					
						yield break;
					}
					
					// Mirrors the country flow; the answer to this own-rank request is applied
					// through MyRank_World.
					if(m_MyRank_World == null){
						m_MyRank_World = CXMLManager.GetLastUseData();
						
						if(m_MyRank_World.m_nPhoneID != 0 && NetManager._GameRecordReq(0, m_MyRank_World.m_szName, 0, 0, string.Empty, dwNationCode) == false){}
					}
					
					break;
				}
			}
			
			fTime = 0.0f;
			while(fTime < 15.0f){
				yield return new WaitForSeconds(0.5f);
				
				fTime += 0.5f;
				fTime += Time.deltaTime;
				
				if(m_isComplateRankWorld == true){
					int	nCount = m_vecRanking_World.Count >= 20 ? 20 : m_vecRanking_World.Count;	
					
					for(int i=0; i<nCount; ++i){
						CSaveData data = (CSaveData)m_vecRanking_World[i];
						
						Texture2D tex = m_texNation.Length <= data.m_dwNationCode ? null : m_texNation[data.m_dwNationCode];
						SetRanking(m_RankText[i], data, i+1, tex);
					}
					
					for(int i=nCount; i<20; ++i)
						SetRanking(m_RankText[i], null, i+1);

					// The previous category's own rank is hidden until this one's comes in.
					m_MyRankText.SetActiveRecursively(false);
					m_MyRankImage.SetActiveRecursively(false);
					
					while(fTime < 15.0f){
						yield return new WaitForSeconds(0.5f);
					
						fTime += 0.5f;
						fTime += Time.deltaTime;
						
						// A single half-second check, as in the country flow; the list stays shown
						// even if no rank has arrived.
						if(m_MyRank_World.m_nRank != 0){
							m_MyRankText.SetActiveRecursively(true);
							m_MyRankImage.SetActiveRecursively(true);
							
							GUIText[] texts = m_MyRankText.GetComponentsInChildren<GUIText>();
						
							foreach(GUIText text in texts){
								if(text.name == "Level")	text.text = m_MyRank_World.m_bLevel.ToString();
								else if(text.name == "Name")	text.text = m_MyRank_World.m_szName;
								else if(text.name == "Score")	text.text = m_MyRank_World.m_nScore.ToString();
								else if(text.name == "Rank")	text.text = m_MyRank_World.m_nRank.ToString();
							}
							
							break;
						}
						
						break;
					}
									
					m_CategorySelect.GetComponent<CUIPosition>().m_v3Position.x = 320.0f;	
					m_PopUp.SetActiveRecursively(false);
					
					// The world state and page 0 are set here only after the list has been drawn.
					if(m_eRankingState != eRANKING_STATE.WORLD){		
						m_eRankingState = eRANKING_STATE.WORLD;
						
						m_bRankPage = 0;
					}
					
					yield break;	
				}
			}
			
			// Timeout ends in the same one-second failure message as the connection errors.
			ConnectServerFail();
		}
	}
}
