/*
 * Keeps one static TCP connection to a game server and turns its byte stream into PacketMsg
 * messages. _ServerConnect picks a random server slot and tries each slot in turn; Connect
 * resolves the host, connects synchronously and then starts an asynchronous receive. Each receive
 * callback appends to m_baRecvBuf, ReceiveProcess copies the front of it into m_msg and handles
 * every complete message through PacketReceive, and Dispatch slides leftover bytes to the front
 * before WaitForData asks for more. All state is static and shared with NetSender and NetReceive,
 * which read the socket, keys and flags directly.
 */
using UnityEngine;
using System;
using System.Net;
using System.Net.Sockets;
using ZenveTec;
using System.IO;

/// <summary>
/// Awake fills the server table, so an instance must have woken before _ServerConnect is called.
/// The instance otherwise only supplies Update and OnApplicationQuit.
/// </summary>
public class NetManager : MonoBehaviour
{
    public static bool m_isConnect = false;
    public static bool m_isLogIn = false;

    public static NetReceive m_NetRecv = new NetReceive();
    public static NetSender m_NetSend = new NetSender();

	public static Socket m_socket = null;
    public static string[] m_szIPAddress = new string[Define.MAX_SERVER_NUM];
    public static Int32[] m_nPort = new Int32[Define.MAX_SERVER_NUM];
    /// <summary>
    /// Collects raw received bytes, and m_dwRead counts the unprocessed bytes at its start. Only
    /// the first m_dwRecvBuffer bytes serve as the receive window.
    /// </summary>
    public static byte[] m_baRecvBuf = new byte[0xFFFF];
	/// <summary>
	/// Created on the first WaitForData and reused for every later receive.
	/// </summary>
	public static AsyncCallback m_pfnCallBack =  null;
	private static IAsyncResult m_result;
    public static uint m_dwRead = 0;
    public static uint m_dwRecvBuffer = Define.MSG_DEFAULT_SIZE;
    /// <summary>
    /// DataClear and Disconnect point this at m_msg.m_buf, so copying into m_pBuf fills the message
    /// that CheckMessage parses.
    /// </summary>
    public static byte[] m_pBuf = null;
    public static PacketMsg m_msg = new PacketMsg();

    /// <summary>
    /// One state object is passed to every BeginReceive, and OnDataReceived reads the socket back
    /// from it.
    /// </summary>
    public static SocketPacket m_theSocPkt = new SocketPacket();
	public class SocketPacket
	{
        public System.Net.Sockets.Socket thisSocket;
        public int length = 0;
	}

    /// <summary>
    /// Identity from the last _ConnectReq, reused by Disconnect and by the game-record request.
    /// </summary>
    public static string m_szIdentity = string.Empty;
    /// <summary>
    /// Key bytes from the welcome message, used to encrypt every send and to decrypt flagged
    /// incoming messages.
    /// </summary>
    public static byte m_bFirstKey = 0;
    public static byte m_bSecondKey = 0;

    /// <summary>
    /// Clears receive state, gives each server slot a host name and a port from 8000 to 8002, and
    /// keeps this object across scene loads.
    /// </summary>
    void Awake()
    {
        DataClear();

        m_szIPAddress[0] = "www.game-server.example";     m_szIPAddress[1] = "www.game-server.example"; m_szIPAddress[2] = "www.game-server.example";
        m_nPort[0] = 8000;                      m_nPort[1] = 8001; m_nPort[2] = 8002;
        
        
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Resets the message, receive counters, identity and keys, but leaves the socket and the flags
    /// alone.
    /// </summary>
    void DataClear()
    {
        m_msg.Clear();
        m_pBuf = m_msg.m_buf;

        m_dwRead = 0;
        m_dwRecvBuffer = Define.MSG_DEFAULT_SIZE;

        m_szIdentity = string.Empty;

        m_bFirstKey = 0;
        m_bSecondKey = 0;

    }

    /// <summary>
    /// Disconnect sends its disconnect notice while the socket is still open.
    /// </summary>
    void OnApplicationQuit()
    {
        if (m_isConnect)
        {
            Disconnect();
            m_isConnect = false;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Polled every frame to catch a connection that the socket reports as dropped while the
        // flag still says connected.
        if (m_socket != null && m_socket.Connected == false && m_isConnect == true)
        {
            Disconnect();
        }
    }

    /// <summary>
    /// Routes a decrypted message to its handler by ID. The server's IDs handled here are even (0,
    /// 2, 4, 6), while NetSender sends odd ones (1, 3, 5); any other ID is dropped. This runs on
    /// whatever thread runs the receive callback.
    /// </summary>
    protected static void PacketReceive(PacketMsg msg)
    {
        switch (msg.GetID())
        {
            case 0: m_NetRecv.OnCS_OT_WELCOME_ACK(msg); break;
            case 2: m_NetRecv.OnCS_OT_CONNECT_ACK(msg); break;
            case 4: m_NetRecv.OnCS_OT_GAMERECORD_ACK(msg); break;
            case 6: m_NetRecv.OnCS_OT_RANKLIST_ACK(msg); break;
        }
    }

    #region Socket Šü·Ă
    /// <summary>
    /// Returns true only when the socket ends up connected. Any exception from name resolution or
    /// the connect is logged and falls through to the failure branch, which closes and clears the
    /// socket.
    /// </summary>
    protected static bool Connect(string szIPAddress, int nPort)
    {
        // Closes any earlier connection and resets receive state before a new socket replaces it.
        Disconnect();

        try
        {
            IPHostEntry host;            
            host = Dns.GetHostEntry(szIPAddress);
            Debug.Log("Dns Name = " + szIPAddress + " IPv4 = " + host.AddressList[0].ToString());
            
            
            IPEndPoint ipEnd;
            // Built with port 0 only to learn the address family of the first resolved address.
            ipEnd = new IPEndPoint(IPAddress.Parse(host.AddressList[0].ToString()), 0);
            
            m_socket = new Socket(ipEnd.AddressFamily, SocketType.Stream, ProtocolType.IP);
            // Blocking connect to the first resolved address only; the other addresses in the list
            // are not tried.
            m_socket.Connect(host.AddressList[0].ToString(), nPort);

        }
        catch (Exception e)
        {
            Debug.Log("Connect Error = " + e.ToString());
        }

        if (m_socket != null && m_socket.Connected)
        {
            m_socket.ReceiveTimeout = 1000;
            m_socket.SendTimeout = 1000;

            m_isConnect = true;

            // Receiving starts only after m_isConnect is set, because WaitForData checks that
            // flag.
            WaitForData();
        }
        else
        {
            if (m_socket != null)
            {
                m_socket.Close();
            }
            m_socket = null;
            m_isConnect = false;
        }

        return m_isConnect;
    }

    /// <summary>
    /// If the socket is still connected, this first sends a disconnect request with the stored
    /// identity, then shuts the socket down and closes it with a one-second linger. The flags and
    /// receive state are reset either way, so a second call only resets them again.
    /// </summary>
    protected static void Disconnect()
    {
        if (m_socket != null && m_socket.Connected)
        {
            m_NetSend.SendCS_OT_CONNECT_REQ(Define.NET_DISCONNECT, m_szIdentity);

            Debug.Log("Disconnect");
            try
            {
                m_socket.Shutdown(SocketShutdown.Both);
                m_socket.Close(1000);
            }
            catch (Exception e)
            {
                Debug.Log("Error Disconnet Error : " + e.ToString());
            }

        }
        m_isConnect = false;
        m_isLogIn = false;

        m_msg.Clear();
        m_pBuf = m_msg.m_buf;
                 
        m_dwRead = 0;
        m_dwRecvBuffer = Define.MSG_DEFAULT_SIZE;
    }

	/// <summary>
	/// Posts the next asynchronous receive into m_baRecvBuf, right after the bytes already held,
	/// for the rest of the window. With a 4096-byte window and 10 bytes held, it receives up to
	/// 4086 bytes at offset 10. A SocketException here disconnects.
	/// </summary>
	protected static void WaitForData()
	{
        if (m_isConnect && m_socket != null)
		{
			try
			{
				if(m_pfnCallBack == null)
				{
					m_pfnCallBack = new AsyncCallback(OnDataReceived);
				}

                if (m_socket != null)
                {
                    m_dwRead = (m_dwRecvBuffer - m_dwRead > 0) ? m_dwRead : 0;

                    m_theSocPkt.thisSocket = m_socket;
                    m_theSocPkt.length = (int)(m_dwRecvBuffer - m_dwRead);

                    m_result = m_socket.BeginReceive(m_baRecvBuf, (int)m_dwRead, m_theSocPkt.length, SocketFlags.None, m_pfnCallBack, m_theSocPkt);
                }
			}
			catch(SocketException ex)
			{
                Debug.Log("Error WaitForData : " + ex.ToString());
                Disconnect();
			}
		}
	}

	/// <summary>
	/// Completion callback for BeginReceive. It adds the received count to m_dwRead, handles any
	/// complete messages and then posts the next receive, so only one receive is pending at a time.
	/// A closed socket or a socket error disconnects instead of posting again.
	/// </summary>
	protected static void OnDataReceived(IAsyncResult asyn)
	{
		try
		{
			SocketPacket theSockId = (SocketPacket)asyn.AsyncState ;

            int ret = theSockId.thisSocket.EndReceive(asyn);

            // Zero bytes means the server closed the connection.
            if (ret == 0)
            {
                Disconnect();
                return;
            }

            m_dwRead += (uint)ret;

            ReceiveProcess();
            WaitForData();
		}
        catch (ObjectDisposedException)
        {
            // Closing the socket while a receive is pending ends up here.
            Debug.Log("OnDataReceived : Socket has been closed");
            Disconnect();
        }
        catch (SocketException se)
        {
            Debug.Log("OnDataReceived : " + se.ToString());
            Disconnect();
        }
	}

    /// <summary>
    /// Loads the buffered bytes into m_msg and loops while CheckMessage reports a complete message,
    /// handling it and then removing it. Several messages that arrived together are thus handled in
    /// one call, and a partial message stays buffered for the next receive.
    /// </summary>
    protected static bool ReceiveProcess()
    {
        InitDispatch();

        ushort wMsgSize = 0;
        while((wMsgSize = CheckMessage()) != 0)
        {
            if (wMsgSize == Define.MSG_INVALID_MSG)
            {
                return false;
            }

            // The handler must run before Dispatch, because Dispatch clears m_msg and overwrites
            // its buffer with the next message.
            PacketReceive(m_msg);
            Dispatch(wMsgSize);
        }

        return true;
    }
    
    /// <summary>
    /// Returns the full size of the message at the front of m_msg, or 0 when none can be handled
    /// yet: fewer than 10 bytes held, more than 0xFFFF held, a declared size above 4096, or fewer
    /// bytes held than declared. For a length field of 9 the size is 19; with 12 bytes held it
    /// returns 0, and with 25 it returns 19 and leaves 6 bytes for later. When the flag byte is set
    /// it decrypts m_msg in place first.
    /// </summary>
    protected static ushort CheckMessage()
    {
        if (m_dwRead < Define.MSG_HEADER_SIZE)
        {
            return 0;
        }

        if (m_dwRead > Define.MSG_INVALID_MSG)
        {
            return 0;
        }

        ushort wSize = m_msg.GetSize();
        if (Define.MSG_DEFAULT_SIZE < wSize)
        {
            return 0;
        }

        if (m_dwRead < wSize)
        {
            return 0;
        }


        if (m_msg.IsEncryptMsg() != 0)
        {
            m_msg.Decryption(m_bFirstKey, m_bSecondKey);
        }
        
        return wSize;
    }

    /// <summary>
    /// m_pBuf is m_msg's buffer, so this resets the cursors and loads up to 4096 leading bytes into
    /// m_msg.
    /// </summary>
    protected static void InitDispatch()
    {
        m_msg.Clear();
        Buffer.BlockCopy(m_baRecvBuf, 0, m_pBuf, 0, (m_dwRead > Define.MSG_DEFAULT_SIZE) ? (int)Define.MSG_DEFAULT_SIZE : (int)m_dwRead);
    }

    /// <summary>
    /// Removes a handled message. It lowers m_dwRead by the message size, slides the remaining
    /// bytes to the front of m_baRecvBuf and reloads them into m_msg. With 25 bytes held and 19
    /// handled, 6 bytes move from offset 19 to offset 0.
    /// </summary>
    protected static void Dispatch(ushort wMsgSize )
    {
        // Resets the read cursor so that the next handler starts at the payload.
        m_msg.Clear();

        if(m_dwRead - wMsgSize >= 0)
        {
            m_dwRead -= wMsgSize;
        }
        
        if (m_dwRead > 0 && m_dwRead < m_dwRecvBuffer)
        {
            Buffer.BlockCopy(m_baRecvBuf, (int)wMsgSize, m_baRecvBuf, 0, (int)m_dwRead);
            Buffer.BlockCopy(m_baRecvBuf, 0, m_pBuf, 0, (m_dwRead > Define.MSG_DEFAULT_SIZE) ? (int)Define.MSG_DEFAULT_SIZE : (int)m_dwRead);
        }
    }   
    #endregion

    #region Send Func
    /// <summary>
    /// Clears the log-in flag, which only a successful connect acknowledgement sets again. It seeds
    /// Unity's random generator from the tick count, masked to a non-negative value, starts at a
    /// random slot from 0 to 2, and tries slots in order, wrapping after the last, until one
    /// connects. Starting at slot 2, a failure moves on to 0 and then to 1.
    /// </summary>
    public static bool _ServerConnect()
    {
        bool bResult = false;

        m_isLogIn = false;

        //Create Random
        UnityEngine.Random.seed = Environment.TickCount & Int32.MaxValue;        
        byte bFirst = (byte)UnityEngine.Random.Range(0, Define.MAX_SERVER_NUM);
        byte bConnect = bFirst;
        
        for (int i = 0; i < Define.MAX_SERVER_NUM; ++i)
        {
            if (m_szIPAddress[bConnect].Length > 0)
            {
                bResult = Connect(m_szIPAddress[bConnect], m_nPort[bConnect]);

                if (bResult == true)
                {
                    break;
                }
                else
                {
                    bConnect += 1;

                    if (bConnect >= Define.MAX_SERVER_NUM)
                    {
                        bConnect = 0;
                    }
                }
            }
        }
        
        // Logs the slot tried last, which is the connected one on success.
        Debug.Log("IsConnect = " + bResult + " / Connect Server = " + bConnect);

        return bResult;
    }

    public static void _ServerDisconnect()
    {
        Disconnect();
    }

    /// <summary>
    /// Returns false without sending unless connected. The identity is stored first so that a later
    /// Disconnect can send it.
    /// </summary>
    public static bool _ConnectReq(byte bConnectKind, string szIdentity)
    {
        if (m_isConnect == false)
            return false;

        m_szIdentity = szIdentity;

        Debug.Log("bConnectKind = " + bConnectKind + " / szIdentity = " + szIdentity);

        return m_NetSend.SendCS_OT_CONNECT_REQ(bConnectKind, m_szIdentity);        
    }

    /// <summary>
    /// Sends the identity stored by _ConnectReq rather than taking one as a parameter.
    /// </summary>
    public static bool _GameRecordReq(byte bDataReg, string strCharName, uint dwScore, uint dwLevel, string szCountry, uint dwNationCode)
    {
        if (m_isConnect == false)
            return false;

        return m_NetSend.SendCS_OT_GAMERECORD_REQ(bDataReg, m_szIdentity, strCharName, dwScore, dwLevel, szCountry, dwNationCode);
    }

    public static bool _RankListReq(byte bRankKind, uint dwNationCode)
    {
        if (m_isConnect == false)
            return false;

        return m_NetSend.SendCS_OT_RANKLIST_REQ(bRankKind, dwNationCode);
    }
    #endregion
}
