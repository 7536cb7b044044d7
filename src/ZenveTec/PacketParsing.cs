/*
 * Builds and parses the binary messages exchanged with the game server. PacketMsg wraps a
 * 4096-byte buffer with a 10-byte header: payload length at offset 0, an encryption flag at offset
 * 2 and the message ID at offset 3, with the payload from offset 10 on. NetSender fills a fresh
 * PacketMsg field by field, marks it, encrypts it with NetManager's keys and writes it to
 * NetManager's socket. NetReceive reads fields back, in the same order, from the message
 * NetManager decoded, then updates NetManager's state or queues results through CMsgRouter. Field
 * order and types must match on both sides, because nothing in the data names a field.
 */
using System;
using System.Collections;
using System.Text;
using System.Net.Sockets;
using UnityEngine;

namespace ZenveTec
{
    /// <summary>
    /// One buffer with a write cursor and a read cursor, both counted from the payload start; Clear
    /// resets both.
    /// </summary>
    public class PacketMsg
    {
        public ushort m_nRdOff;        //Read Offset
        public ushort m_nWrOff;        //Write Offset
        public ushort m_nSize;        //Total Size
        /// <summary>
        /// The buffer has a fixed size, so a whole message, header included, must fit in 4096
        /// bytes.
        /// </summary>
        public byte[] m_buf = new byte[Define.MSG_DEFAULT_SIZE];

        public PacketMsg()
        {
            m_nRdOff = 0;
            m_nWrOff = 0;
            m_nSize = (ushort)Define.MSG_HEADER_SIZE;
        }

        /// <summary>
        /// Copies exactly 4096 bytes, so the source must be at least that long.
        /// </summary>
        public PacketMsg(byte[] buf)
        {
            Buffer.BlockCopy(buf, 0, m_buf, 0, (int)Define.MSG_DEFAULT_SIZE);
        }

        public void Clear()
        {
            m_nRdOff = 0;
            m_nWrOff = 0;
            m_nSize = (ushort)Define.MSG_HEADER_SIZE;
        }

        /// <summary>
        /// Declared payload length plus the 10-byte header: a length of 9 gives 19. The length is
        /// read from the buffer, not from m_nSize.
        /// </summary>
        public ushort GetSize()
        {
            ushort wSize = BitConverter.ToUInt16(m_buf, 0);
            return (ushort)(wSize + Define.MSG_HEADER_SIZE);
        }

        public void SetID(ushort uID)
        {
            byte[] b = new byte[sizeof(ushort)];
            b = BitConverter.GetBytes(uID);            
            // Writes the two ID bytes at offsets 3 and 4.
            Buffer.BlockCopy(b, 0, m_buf, 3, 2);
        }

        public ushort GetID()
        {
            ushort uID = BitConverter.ToUInt16(m_buf, Define.MSG_ID_OFFSET);
            return uID;
        }

        public byte IsEncryptMsg()
        {
            // Reads two bytes from offset 2 as a char and keeps the low byte, which on a
            // little-endian platform is the flag byte at offset 2.
            byte cEncrypt = (byte)BitConverter.ToChar(m_buf, 2);
            return cEncrypt;
        }

        public void SetIsEncrypt(byte bEncrypt)
        {
            byte[] b = new byte[sizeof(Byte)];
            // Copies only the first byte of the two-byte Int16 form, which on a little-endian
            // platform is the value itself.
            b = BitConverter.GetBytes((Int16)bEncrypt);
            Buffer.BlockCopy(b, 0, m_buf, 2, 1);
        }

        //////////////////////////////////////////////////////////////////////////
        //Write Func
        public void Write(byte[] buf, ushort nSize)
        {
            // Appends the bytes at the write cursor after the header, then rewrites the length
            // field at offset 0, so the header always matches the payload written so far.
            Buffer.BlockCopy(buf, 0, m_buf, m_nWrOff + (int)Define.MSG_HEADER_SIZE, nSize);

            m_nWrOff += nSize;

            byte[] size = new byte[sizeof(ushort)];
            size = BitConverter.GetBytes(m_nWrOff);

            Buffer.BlockCopy(size, 0, m_buf, 0, (int)sizeof(ushort));
        }

        public void Write(byte arg)
        {
            byte[] size = new byte[sizeof(Byte)];
            // As in SetIsEncrypt, only one byte of the Int16 form is written.
            size = BitConverter.GetBytes((Int16)arg);
            Write(size, sizeof(byte));
        }

        public void Write(double arg)
        {
            byte[] size = new byte[sizeof(Double)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(double));
        }

        public void Write(short arg)
        {
            byte[] size = new byte[sizeof(Int16)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(short));
        }

        public void Write(int arg)
        {
            byte[] size = new byte[sizeof(Int32)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(int));
        }

        public void Write(long arg)
        {
            byte[] size = new byte[sizeof(Int64)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(long));
        }

        public void Write(float arg)
        {
            byte[] size = new byte[sizeof(Single)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(float));
        }

        public void Write(ushort arg)
        {
            byte[] size = new byte[sizeof(UInt16)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(ushort));
        }

        public void Write(uint arg)
        {
            byte[] size = new byte[sizeof(UInt32)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(uint));
        }

        public void Write(ulong arg)
        {
            byte[] size = new byte[sizeof(UInt64)];
            size = BitConverter.GetBytes(arg);
            Write(size, sizeof(ulong));
        }

        /// <summary>
        /// Encodes the string as little-endian UTF-16 and adds two zero bytes, after a ushort byte
        /// count that includes that terminator. "AB" becomes a count of 6 followed by six bytes,
        /// eight bytes in all.
        /// </summary>
        public void Write(string arg)
        {
            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            byte[] baBuf = unicodeEncoding.GetBytes(arg);

            ushort sizeOfStr = (ushort)(baBuf.Length + 2);
            byte[] tempBuf = new byte[sizeOfStr];
            int i = 0;
            foreach(byte b in baBuf)
            {
                tempBuf[i++] = b;
            }
            tempBuf[sizeOfStr - 2] = 0;
            tempBuf[sizeOfStr - 1] = 0;

            Write(sizeOfStr);
            Write(tempBuf, sizeOfStr);

        }
        //////////////////////////////////////////////////////////////////////////

        //////////////////////////////////////////////////////////////////////////
        //Read Function
        private bool IsReadable(int nSize)
        {
            // The end of the value, counted from the buffer start, must lie within both the
            // declared message size and the buffer. A Read that fails this check returns without
            // touching its argument or the cursor, so the caller keeps its initial value.
            int nEnd = m_nRdOff + (int)Define.MSG_HEADER_SIZE + nSize;
            return nSize >= 0 && nEnd <= GetSize() && nEnd <= m_buf.Length;
        }

        public void Read(ref byte arg)
        {
            if (!IsReadable(sizeof(byte)))
                return;
            arg = m_buf[m_nRdOff + (int)Define.MSG_HEADER_SIZE];
            m_nRdOff += sizeof(byte);
        }

        public void Read(ref double arg)
        {
            if (!IsReadable(sizeof(double)))
                return;
            arg = BitConverter.ToDouble(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(double);
        }

        public void Read(ref short arg)
        {
            if (!IsReadable(sizeof(short)))
                return;
            arg = BitConverter.ToInt16(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(short);
        }

        public void Read(ref int arg)
        {
            if (!IsReadable(sizeof(int)))
                return;
            arg = BitConverter.ToInt32(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(int);
        }

        public void Read(ref long arg)
        {
            if (!IsReadable(sizeof(long)))
                return;
            arg = BitConverter.ToInt64(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(long);
        }

        public void Read(ref float arg)
        {
            if (!IsReadable(sizeof(float)))
                return;
            arg = BitConverter.ToSingle(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(float);
        }

        public void Read(ref ushort arg)
        {
            if (!IsReadable(sizeof(ushort)))
                return;
            arg = BitConverter.ToUInt16(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(ushort);
        }

        public void Read(ref uint arg)
        {
            if (!IsReadable(sizeof(uint)))
                return;
            arg = BitConverter.ToUInt32(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(uint);
        }

        public void Read(ref ulong arg)
        {
            if (!IsReadable(sizeof(ulong)))
                return;
            arg = BitConverter.ToUInt64(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE);
            m_nRdOff += sizeof(ulong);
        }

        /// <summary>
        /// Reads the ushort byte count that Write(string) puts first, then that many bytes, decodes
        /// them as UTF-16 and drops every NUL character, which strips the terminator. If the count
        /// runs past the message, arg is left unchanged, but the count's own two bytes have already
        /// been consumed.
        /// </summary>
        public void Read(ref string arg)
        {
            ushort dwSize = 0;
            Read(ref dwSize);

            if (!IsReadable(dwSize))
                return;

            byte[] baBuf = new byte[dwSize];
            Buffer.BlockCopy(m_buf, m_nRdOff + (int)Define.MSG_HEADER_SIZE, baBuf, 0, dwSize);

            m_nRdOff += dwSize;

            UnicodeEncoding Encoding = new UnicodeEncoding();
            String szTemp = Encoding.GetString(baBuf);
            arg = szTemp.Replace("\0", string.Empty);
            
        }
        //////////////////////////////////////////////////////////////////////////
        //»ý¼ş ÇÁ·Î±×·¡¹Ö È£È¯¼ºÀ» À§ÇÑ ¾ÏÈ£È­
        public void Encryption(byte bFirstKey, byte bSecondKey)
        {
            // Covers offset 3 to the end of the message, so the length and flag bytes stay
            // readable without a key. Byte addition wraps modulo 256, and Decryption undoes it by
            // subtracting the same key.
            int nSize = GetSize() - 3;                             
            for (int i = 0; i < (nSize); i++)
            {
                // Odd buffer offsets take the first key and even offsets the second: offset 3 uses
                // bFirstKey and offset 4 uses bSecondKey.
                byte bKey = ((i + 3) % 2 == 1) ? bFirstKey : bSecondKey;

                m_buf[3 + i] += bKey;                //¾ÏÈ£È­                
            }                
        }

        /// <summary>
        /// Mirrors Encryption over the same range and key pattern, and relies on the length at
        /// offset 0 still being plain.
        /// </summary>
        public void Decryption(byte bFirstKey, byte bSecondKey)
        {
            int nSize = GetSize() - 3;            
            for (int i = 0; i < (nSize); i++)
            {
                byte bKey = ((i + 3) % 2 == 1) ? bFirstKey : bSecondKey;

                m_buf[3 + i] -= bKey;                //º¹È£È­
            }                        
        }
        //////////////////////////////////////////////////////////////////////////
    }

    public class NetSender
    {
        /// <summary>
        /// Computes the size, sets the flag and encrypts before it checks the connection, so the
        /// message passed in is altered even when nothing is sent. Returns true only when the
        /// socket reports every byte sent; an exception clears NetManager's connect flag.
        /// </summary>
        public bool SendMessage(PacketMsg msg)
        {
            bool bResult = false;
            int nSize = msg.GetSize();

            msg.SetIsEncrypt(1);
            msg.Encryption(NetManager.m_bFirstKey, NetManager.m_bSecondKey);     

            if (NetManager.m_isConnect)
            {
                try
                {
                    if (nSize == NetManager.m_socket.Send(msg.m_buf, nSize, SocketFlags.None))
                    {
                        bResult = true;
                    }
                }
                catch (Exception ex)
                {
                    Debug.Log("Error Send Msg : " + ex.ToString());
                    NetManager.m_isConnect = false;
                }
            }

            return bResult;
        }

        /// <summary>
        /// ID 1, with the connect-kind byte followed by the identity string; Disconnect also sends
        /// this, with NET_DISCONNECT.
        /// </summary>
        public bool SendCS_OT_CONNECT_REQ(byte bConnectKind, string szIdentity)
        {
            PacketMsg msg = new PacketMsg();
            msg.SetID(1);
            msg.Write(bConnectKind);
            msg.Write(szIdentity);
                    
            return SendMessage(msg);            
        }

        /// <summary>
        /// The write order here is the wire order: kind byte, identity, name, score, level, country
        /// string, nation code.
        /// </summary>
        public bool SendCS_OT_GAMERECORD_REQ(byte bDataReg, string szIdentity, string strCharName, uint dwScore, uint dwLevel, string szCountry, uint dwNationCode)
        {
            PacketMsg msg = new PacketMsg();
            msg.SetID(3);
            msg.Write(bDataReg);
            msg.Write(szIdentity);
            msg.Write(strCharName); 
            msg.Write(dwScore);
            msg.Write(dwLevel);
            msg.Write(szCountry);
            msg.Write(dwNationCode);            

            return SendMessage(msg);
        }

        /// <summary>
        /// ID 5, carrying the rank kind byte and the nation code.
        /// </summary>
        public bool SendCS_OT_RANKLIST_REQ(byte bRankKind, uint dwNationCode)
        {
            PacketMsg msg = new PacketMsg();
            msg.SetID(5);

            msg.Write(bRankKind);
            msg.Write(dwNationCode);

            return SendMessage(msg);     
        }
    }

    /// <summary>
    /// Each handler reads fields in the order the message was written. A field that is missing
    /// leaves its local default in place, such as 0 or an empty string.
    /// </summary>
    public class NetReceive
    {
        NetSender NetSend = new NetSender();

        /// <summary>
        /// Stores the two key bytes that NetManager then uses to encrypt sends and decrypt incoming
        /// messages. Messages handled before this one use the earlier keys.
        /// </summary>
        public void OnCS_OT_WELCOME_ACK(PacketMsg msg)
        {   
            byte bFirstKey = 0;
            byte bSecondKey = 0;

            msg.Read(ref bFirstKey);
            msg.Read(ref bSecondKey);

            Debug.Log("CS_BB_WELCOME_ACK");

            NetManager.m_bFirstKey = bFirstKey;
            NetManager.m_bSecondKey = bSecondKey;
        }

        /// <summary>
        /// A result of 0 drops the connection; any other value marks the client as logged in.
        /// </summary>
        public void OnCS_OT_CONNECT_ACK(PacketMsg msg)
        {
            byte bResult = 0;
            string szIdentity = string.Empty;

            msg.Read(ref bResult);
            msg.Read(ref szIdentity);

            Debug.Log("CS_OT_CONNECT_ACK " + bResult + " " + szIdentity);

            if(bResult == 0)
            {
                NetManager._ServerDisconnect();
            }
            else
            {
                NetManager.m_isLogIn = true;
            }            
        }

        /// <summary>
        /// A result of 0 queues two messages, one with the country rank and one with the world
        /// rank, both carrying the same score and level. The level is narrowed to a byte, so values
        /// above 255 wrap.
        /// </summary>
        public void OnCS_OT_GAMERECORD_ACK(PacketMsg msg)
        {
            byte bResult = 0;
            uint dwEntireRanking = 0;
            uint dwCountryRanking = 0;
            uint dwScore = 0;
            uint dwLevel = 0;

            msg.Read(ref bResult);
            msg.Read(ref dwEntireRanking);
            msg.Read(ref dwCountryRanking);
            msg.Read(ref dwScore);
            msg.Read(ref dwLevel);

            Debug.Log("CS_OT_GAMERECORD_ACK Result = " + bResult + " " + dwEntireRanking + " " + dwCountryRanking + " " + dwScore + " " + dwLevel);

            if (bResult == 0)
            {
                CSaveData data = new CSaveData();
                data.m_bLevel = (byte)dwLevel;
                data.m_nScore = (int)dwScore;
                data.m_nRank = (int)dwEntireRanking;
                
                CSaveData data2 = new CSaveData();
                data2.m_bLevel = (byte)dwLevel;
                data2.m_nScore = (int)dwScore;
                data2.m_nRank = (int)dwCountryRanking;

                CMsgData msg1 = new CMsgData();
                msg1.Message = "MyRank_Country";
                msg1.Data.Add(data2);
                CMsgRouter.MessageEnqueue(msg1);

                CMsgData msg2 = new CMsgData();
                msg2.Message = "MyRank_World";
                msg2.Data.Add(data);
                CMsgRouter.MessageEnqueue(msg2);
            }
        }


        public void OnCS_OT_RANKLIST_ACK(PacketMsg msg)
        {
            // bKind starts at 1, so a reply without its kind byte is handled as a nation list.
            byte bKind = 1;
            uint dwNationCode = 0;
            ushort wRankKind = 0;
            ushort wRankNum = 0;

            msg.Read(ref bKind);
            msg.Read(ref dwNationCode);
            msg.Read(ref wRankKind);
            msg.Read(ref wRankNum);

            Debug.Log("CS_OT_RANKLIST_ACK bKind = " + bKind + " NationCode = " + dwNationCode + ":" + wRankKind + "-" + wRankNum);

            // Nothing is queued when the entry count is 0.
            if (wRankNum > 0)
            {
                ArrayList pRankList = new ArrayList();

                for (ushort i = 0; i < wRankNum; ++i)
                {
                    // Stops once no payload bytes remain, so a count larger than the number of
                    // entries present does not add default-only entries.
                    if (msg.m_nRdOff + Define.MSG_HEADER_SIZE >= msg.GetSize())
                        break;

                    uint dwRanking = 0;
                    string szCharName = string.Empty;
                    uint dwScore = 0;
                    uint dwLevel = 0;
                    uint dwNationcode = 0;

                    msg.Read(ref dwRanking);
                    msg.Read(ref szCharName);
                    msg.Read(ref dwScore);
                    msg.Read(ref dwLevel);                    
                    msg.Read(ref dwNationcode);
                    
                    CSaveData data = new CSaveData();
                    // Every entry gets the fixed value 111 here.
                    data.m_nPhoneID = 111;
                    data.m_nRank = (int)dwRanking;
                    data.m_szName = szCharName;
                    data.m_nScore = (int)dwScore;
                    data.m_bLevel = (byte)dwLevel;
                    data.m_dwNationCode = dwNationcode;

                    pRankList.Add(data);                   
                }

                CMsgData msg1 = new CMsgData();
                // A kind outside the three rank-list constants sets no message name.
                switch (bKind)
                {
                    case Define.RANKLIST_DAILY: msg1.Message = "RankList_Daily"; break;
                    case Define.RANKLIST_NATION: msg1.Message = "RankList_Country"; break;
                    case Define.RANKLIST_TOTAL: msg1.Message = "RankList_World"; break;
                }
                // The whole list is added as a single data item.
                msg1.Data.Add(pRankList);
                CMsgRouter.MessageEnqueue(msg1);

                CMsgData msg2 = new CMsgData();
                switch (bKind)
                {
                    case Define.RANKLIST_DAILY: msg2.Message = "ComplateRankDaily"; break;
                    case Define.RANKLIST_NATION: msg2.Message = "ComplateRankCountry"; break;
                    case Define.RANKLIST_TOTAL: msg2.Message = "ComplateRankWorld"; break;
                }
                // The second message carries only the ushort read after the nation code.
                msg2.Data.Add(wRankKind);
                CMsgRouter.MessageEnqueue(msg2);
            }
        }

    }
}
