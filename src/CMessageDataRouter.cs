/*
 * Hands messages from any thread to the Unity main thread. MessageEnqueue adds a CMsgData to a
 * static queue under a lock. Update drains the queue and turns each entry into SendMessage calls
 * on this GameObject, where the callbacks below forward the payload by name to the UISet object.
 * "SendMessageLoadGameInfo" receives its whole data list as one argument; any other message is
 * sent once per element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;





/// <summary>
/// A message name plus a list of payloads; the router sends one call per payload.
/// </summary>
public class CMsgData
{
    private String strMessage;
    /// <summary>
    /// Initialised inline, so it is never null on a new instance.
    /// </summary>
    public ArrayList Data = new ArrayList();

    public String Message
    {
        get { return strMessage; }
        set { strMessage = value; }
    }
}


public class CMsgRouter : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every router instance; every access goes through objLock.
    /// </summary>
    static Queue MessageQ = new Queue();
    static object objLock = new object();
    


	// Use this for initialization
    void Start()
    {
        // Kept across scene loads, so queued callbacks still find a receiver.
        DontDestroyOnLoad(this);
	}
	
	// Update is called once per frame
    void Update()
    {
		
        lock ( objLock )
		{
            // The count is captured first, so a handler that enqueues on this thread (the lock is
            // re-entrant) is handled next frame instead of extending this loop.
            for ( int i = 0, j = MessageQ.Count; i < j; i++ )
			{
                CMsgData oData = (CMsgData)MessageQ.Dequeue();

                // This message's handler gets the whole ArrayList as its single argument.
                if ( oData.Message == "SendMessageLoadGameInfo" )
                {
                    this.SendMessage( oData.Message, oData.Data );
                    continue;
                }

                // An empty Data list sends nothing for this message.
                foreach ( System.Object oBox in oData.Data )
                {
                    
                    // Uses the default options, so Unity logs an error when no method of that name
                    // exists on this object.
                    this.SendMessage( oData.Message, oBox );
                }
			}

		}
	}



    /// <summary>
    /// Uses no Unity API, so it can be called from a worker thread.
    /// </summary>
    public static void MessageEnqueue( CMsgData msg )
    {
        lock ( objLock )
        {
            MessageQ.Enqueue( msg );
        }
    }






#region !GPG Callback
    //! 본인 국가별 랭킹 BComplete
    void MyRank_Country( CSaveData saveData )
    {
        // UISet is looked up on every call; it must be active to be found, and a missing handler
        // on it is ignored.
        GameObject pUI = GameObject.Find( "UISet" );

        if ( pUI != null )
        {
            pUI.SendMessage( "MyRank_Country", saveData, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //! 본인 세계랭킹 BComplete
    void MyRank_World( CSaveData saveData )
    {
        GameObject pUI = GameObject.Find( "UISet" );

        if ( pUI != null )
        {
            pUI.SendMessage( "MyRank_World", saveData, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //! 당일랭킹 BComplete
    void RankList_Daily( ArrayList vecList )
    {
        // Passes the list object itself to UISet.
        GameObject pUI = GameObject.Find( "UISet" );

        if ( pUI != null )
        {
            pUI.SendMessage( "RankList_Daily", vecList, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //! 국가랭킹 BComplete
    void RankList_Country( ArrayList vecList )
    {
        GameObject pUI = GameObject.Find( "UISet" );

        if( pUI != null )
        {
            pUI.SendMessage( "RankList_Country", vecList, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //! 세계랭킹 BComplete
    void RankList_World( ArrayList vecList )
    {
        GameObject pUI = GameObject.Find("UISet");

        if ( pUI != null )
        {
            pUI.SendMessage("RankList_World", vecList, SendMessageOptions.DontRequireReceiver);
        }
    }
    
    //! 당일 BComplete
    void ComplateRankDaily( ushort wTotalCount )
    {
        // The ushort count is boxed into SendMessage's object argument.
        GameObject pUI = GameObject.Find( "UISet" );

        if ( pUI != null )
        {
            pUI.SendMessage( "ComplateRankDaily", wTotalCount, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //! 국가랭킹 BComplete
    void ComplateRankCountry( ushort wTotalCount )
    {
        GameObject pUI = GameObject.Find( "UISet" );

        if ( pUI != null )
        {
            pUI.SendMessage( "ComplateRankCountry", wTotalCount, SendMessageOptions.DontRequireReceiver );
        }
    }
    
    //! 세계랭킹 BComplete
    void ComplateRankWorld( ushort wTotalCount )
    {
        GameObject pUI = GameObject.Find("UISet");

        if ( pUI != null )
        {
            pUI.SendMessage("ComplateRankWorld", wTotalCount, SendMessageOptions.DontRequireReceiver);
        }
    }
#endregion
}
