/*
 * Keeps the game's save data as one XmlDocument in static fields, stored on disk as DES-encrypted
 * UTF-8 XML. Init must run first to set the key and file path. LoadData decrypts and parses the
 * file, and a default file is created when it is missing or cannot be read. The getters read a
 * high-score table of Data elements plus the Option, PlayerName and LastUseData elements, adding a
 * default element in memory when one is missing. Both SaveData overloads change the document and
 * rewrite the whole file.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections;

/// <summary>
/// Plain record passed in and out of CXMLManager; a Data or LastUseData element stores its PhoneID,
/// Name, Level and Score.
/// </summary>
internal class CSaveData
{
    public string m_szName = string.Empty;
    public byte m_bLevel;
    public int m_nScore;
    public int m_nRank;
    public int m_nPhoneID;
    public uint m_dwNationCode;
}

internal class CXMLManager
{
    /// <summary>
    /// SaveData에 대한 XML 핸들러
    /// </summary>
    public static XmlDocument m_xmlSaveData = new XmlDocument();

    /// <summary>
    /// SaveData를 Load완료했는지 여부
    /// </summary>
    public static bool m_isLoaded = false;

    private static readonly string SECRET_KEY = "KEY_HERE";
    private static string m_szFilePath = string.Empty;
    /// <summary>
    /// Shared by every read and write, and null until Init runs.
    /// </summary>
    private static DESCryptoServiceProvider m_CryptoProvider = null;

    public static void Init()
    {
        // The same bytes serve as key and IV, so a file written in one run decrypts in the next.
        m_CryptoProvider = new DESCryptoServiceProvider();
        ((DES)m_CryptoProvider).Key = Encoding.ASCII.GetBytes(SECRET_KEY);
        ((SymmetricAlgorithm)m_CryptoProvider).IV = Encoding.ASCII.GetBytes(SECRET_KEY);

        m_szFilePath = Application.persistentDataPath + "/SaveData.xml";
    }

    public static void LoadData()
    {
        // With no resolver, parsing does not fetch external DTDs or entities named in the XML.
        m_xmlSaveData.XmlResolver = null;
        m_xmlSaveData.LoadXml(LoadXmlFromEncryptFile(m_CryptoProvider));
    }

    /// <summary>
    /// 점수 저장 (상위 100위까지 저장)
    /// </summary>
    public static bool SaveData(CSaveData data)
    {
        // GetElementsByTagName returns a live list, so after the insert below its Count already
        // includes the new entry.
        XmlNodeList nodeList = m_xmlSaveData.GetElementsByTagName("Data");

        for (int n = 0; n < nodeList.Count; ++n)
        {
            XmlAttributeCollection attrs = nodeList[n].Attributes;

            // The table runs from high to low, and the new entry goes before the first lower
            // score: with 90, 50, 30, a score of 60 lands before 50. An equal score is not lower,
            // so it goes after existing entries with that score.
            if (int.Parse(attrs["Score"].Value) < data.m_nScore)
            {
                XmlElement nodeData = m_xmlSaveData.CreateElement("Data");
                nodeData.SetAttribute("PhoneID", data.m_nPhoneID.ToString());
                nodeData.SetAttribute("Name", data.m_szName);
                nodeData.SetAttribute("Level", data.m_bLevel.ToString());
                nodeData.SetAttribute("Score", data.m_nScore.ToString());

                nodeList[n].ParentNode.InsertBefore(nodeData, nodeList[n]);

                // Count includes the inserted entry here; above 100, the entry at index 100, the
                // lowest, is removed.
                if (nodeList.Count > 100)
                {
                    nodeList[n].ParentNode.RemoveChild(nodeList[100]);

                }
                break;
            }
            // 해당 되는게 아무것도 없다면
            else if (n + 1 == nodeList.Count && nodeList.Count < 100)
            {
                // Reached on the last entry when no score was lower: 10 is appended after 90, 50,
                // 30, but only while the table has fewer than 100 rows, so a full table ignores
                // it. An empty table never enters the loop and gains nothing.
                XmlElement nodeData = m_xmlSaveData.CreateElement("Data");
                nodeData.SetAttribute("PhoneID", data.m_nPhoneID.ToString());
                nodeData.SetAttribute("Name", data.m_szName);
                nodeData.SetAttribute("Level", data.m_bLevel.ToString());
                nodeData.SetAttribute("Score", data.m_nScore.ToString());

                nodeList[n].ParentNode.InsertAfter(nodeData, nodeList[n]);
                break;
            }
        }

        XmlNodeList nameList = m_xmlSaveData.GetElementsByTagName("PlayerName");
        // Needs a PlayerName element; GetPlayerName adds one when the loaded file lacks it.
        XmlAttributeCollection collect = nameList[0].Attributes;
        collect["PlayerName"].Value = data.m_szName;

        // LastUseData always records the latest call, whether or not the score entered the table.
        XmlNodeList lastUseList = m_xmlSaveData.GetElementsByTagName("LastUseData");

        if (lastUseList.Count > 0)
        {
            XmlAttributeCollection lastUseAttrs = lastUseList[0].Attributes;
            lastUseAttrs["PhoneID"].Value = data.m_nPhoneID.ToString();
            lastUseAttrs["Name"].Value = data.m_szName;
            lastUseAttrs["Level"].Value = data.m_bLevel.ToString();
            lastUseAttrs["Score"].Value = data.m_nScore.ToString();
        }
        else
        {
            XmlElement nodeData = m_xmlSaveData.CreateElement("LastUseData");
            nodeData.SetAttribute("PhoneID", data.m_nPhoneID.ToString());
            nodeData.SetAttribute("Name", data.m_szName);
            nodeData.SetAttribute("Level", data.m_bLevel.ToString());
            nodeData.SetAttribute("Score", data.m_nScore.ToString());
            m_xmlSaveData.DocumentElement.AppendChild(nodeData);
        }

        SerializeEncryptObject(m_xmlSaveData, m_xmlSaveData.GetType(), m_CryptoProvider);

        // Always true; write errors are only logged inside SerializeEncryptObject.
        return true;
    }

    public static bool SaveData()
    {
        // Option values are copied only when a SoundManager object exists, stored as 1 or 0; the
        // file is rewritten either way.
        GameObject soundMgr = GameObject.Find("SoundManager");
        if (soundMgr != null)
        {
            XmlNodeList optList = m_xmlSaveData.GetElementsByTagName("Option");
            // Needs an Option element; GetBGM or GetSound add one when missing.
            XmlAttributeCollection optAttrs = optList[0].Attributes;
            optAttrs["BGM"].Value = soundMgr.GetComponent<CSoundManager>().m_isBGM_On ? "1" : "0";
            optAttrs["Sound"].Value = soundMgr.GetComponent<CSoundManager>().m_isSound_On ? "1" : "0";
        }

        SerializeEncryptObject(m_xmlSaveData, m_xmlSaveData.GetType(), m_CryptoProvider);

        return true;
    }

    /// <summary>
    /// 저장된 점수 가져오기
    /// </summary>
    public static CSaveData GetSaveData(int index)
    {
        CSaveData data = new CSaveData();

        XmlNodeList nodeList = m_xmlSaveData.GetElementsByTagName("Data");

        // 인덱스가 해당되는 저장된 데이터가 없다면
        if (index >= nodeList.Count)
        {
            return null;
        }

        XmlAttributeCollection attrs = nodeList[index].Attributes;

        // Values are parsed back from attribute text, so a table fresh from CreateXML yields zero
        // scores with empty names.
        data.m_nPhoneID = int.Parse(attrs["PhoneID"].Value);
        data.m_szName = attrs["Name"].Value;
        data.m_bLevel = byte.Parse(attrs["Level"].Value);
        data.m_nScore = int.Parse(attrs["Score"].Value);

        return data;
    }

    /// <summary>
    /// Returns the whole table in stored order, highest score first; the list is empty, not null,
    /// when there are no Data elements.
    /// </summary>
    public static ArrayList GetSaveDataList()
    {
        ArrayList dataList = new ArrayList();

        XmlNodeList nodeList = m_xmlSaveData.GetElementsByTagName("Data");

        for (int n = 0; n < nodeList.Count; ++n)
        {
            XmlAttributeCollection attrs = nodeList[n].Attributes;

            CSaveData data = new CSaveData();
            data.m_nPhoneID = int.Parse(attrs["PhoneID"].Value);
            data.m_szName = attrs["Name"].Value;
            data.m_bLevel = byte.Parse(attrs["Level"].Value);
            data.m_nScore = int.Parse(attrs["Score"].Value);

            dataList.Add(data);
        }

        return dataList;
    }

    /// <summary>
    /// Returns the stored flag, 0 or 1. With no Option element, one with both flags on is added in
    /// memory and 1 is returned; it reaches disk with the next SaveData.
    /// </summary>
    public static byte GetBGM()
    {
        XmlNodeList optList = m_xmlSaveData.GetElementsByTagName("Option");

        if (optList.Count > 0)
        {
            XmlAttributeCollection optAttrs = optList[0].Attributes;
            return byte.Parse(optAttrs["BGM"].Value);
        }
        else
        {
            XmlElement nodeData = m_xmlSaveData.CreateElement("Option");
            nodeData.SetAttribute("BGM", "1");
            nodeData.SetAttribute("Sound", "1");
            m_xmlSaveData.DocumentElement.AppendChild(nodeData);
        }

        return 1;
    }

    /// <summary>
    /// Like GetBGM for the Sound flag; whichever runs first adds the shared Option element, and the
    /// other then finds it.
    /// </summary>
    public static byte GetSound()
    {
        XmlNodeList optList = m_xmlSaveData.GetElementsByTagName("Option");

        if (optList.Count > 0)
        {
            XmlAttributeCollection optAttrs = optList[0].Attributes;
            return byte.Parse(optAttrs["Sound"].Value);
        }
        else
        {
            XmlElement nodeData = m_xmlSaveData.CreateElement("Option");
            nodeData.SetAttribute("BGM", "1");
            nodeData.SetAttribute("Sound", "1");
            m_xmlSaveData.DocumentElement.AppendChild(nodeData);
        }

        return 1;
    }

    /// <summary>
    /// With no PlayerName element, one is added with an empty value, so SaveData(CSaveData) can set
    /// it later.
    /// </summary>
    public static string GetPlayerName()
    {
        XmlNodeList nameList = m_xmlSaveData.GetElementsByTagName("PlayerName");

        if (nameList.Count > 0)
        {
            XmlAttributeCollection mainAttrs = nameList[0].Attributes;
            return mainAttrs["PlayerName"].Value;
        }
        else
        {
            XmlElement nodeData = m_xmlSaveData.CreateElement("PlayerName");
            nodeData.SetAttribute("PlayerName", string.Empty);
            m_xmlSaveData.DocumentElement.AppendChild(nodeData);
        }

        return string.Empty;
    }

    /// <summary>
    /// With no LastUseData element, the returned object keeps its defaults, an empty name and
    /// zeros, matching the element added in memory.
    /// </summary>
    public static CSaveData GetLastUseData()
    {
        CSaveData data = new CSaveData();

        XmlNodeList lastUseList = m_xmlSaveData.GetElementsByTagName("LastUseData");

        if (lastUseList.Count > 0)
        {
            XmlAttributeCollection lastUseAttrs = lastUseList[0].Attributes;

            data.m_nPhoneID = int.Parse(lastUseAttrs["PhoneID"].Value);
            data.m_szName = lastUseAttrs["Name"].Value;
            data.m_bLevel = byte.Parse(lastUseAttrs["Level"].Value);
            data.m_nScore = int.Parse(lastUseAttrs["Score"].Value);

            return data;
        }
        else
        {
            XmlElement nodeData = m_xmlSaveData.CreateElement("LastUseData");
            nodeData.SetAttribute("PhoneID", "0");
            nodeData.SetAttribute("Name", string.Empty);
            nodeData.SetAttribute("Level", "0");
            nodeData.SetAttribute("Score", "0");
            m_xmlSaveData.DocumentElement.AppendChild(nodeData);
        }

        return data;
    }

    public static void DataLog()
    {
    }

    #region XML Serialize/Deserialize
    /// <summary>
    /// Stacks a file stream, an encrypting CryptoStream and a UTF-8 writer; FileMode.Create
    /// replaces any existing file before writing.
    /// </summary>
    private static void SerializeEncryptObject(object obj, Type type, SymmetricAlgorithm key)
    {
        using (FileStream fs = File.Open(m_szFilePath, FileMode.Create, FileAccess.Write, FileShare.None))
        {
            using (CryptoStream es = new CryptoStream(fs, key.CreateEncryptor(), CryptoStreamMode.Write))
            {
                using (StreamWriter writer = new StreamWriter(es, Encoding.UTF8))
                {
                    try
                    {
                        XmlSerializerNamespaces nsSerializer = new XmlSerializerNamespaces();
                        // An empty prefix and namespace pair keeps the serializer from adding the
                        // default xsi and xsd namespace declarations.
                        nsSerializer.Add(string.Empty, string.Empty);

                        XmlSerializer sz = new XmlSerializer(type);
                        sz.Serialize(writer, obj, nsSerializer);
                    }
                    catch (Exception except)
                    {
                        Debug.LogWarning(except.ToString());
                    }
                    finally
                    {
                        // Closing the writer flushes its buffer into the CryptoStream, and closing
                        // that writes the final padded block; disposing the closed streams again
                        // has no further effect.
                        writer.Close();
                        es.Close();
                        fs.Close();
                    }
                }
            }
        };
    }

    private static string LoadXmlFromEncryptFile(SymmetricAlgorithm key)
    {
        // A missing file is first replaced by the default document from CreateXML.
        if (!File.Exists(m_szFilePath))
        {
            CreateXML();
        }

        using (FileStream fs = File.Open(m_szFilePath, FileMode.Open))
        {
            using (CryptoStream cs = new CryptoStream(fs, key.CreateDecryptor(), CryptoStreamMode.Read))
            {
                using (StreamReader reader = new StreamReader(cs, Encoding.UTF8))
                {
                    try
                    {
                        // Decryption errors from a damaged file or a different key surface while
                        // reading here; they are logged and control falls through to the rebuild
                        // below.
                        string szXml = reader.ReadToEnd();
                        // The rebuild path also sets this flag, so true does not mean the earlier
                        // scores were kept.
                        m_isLoaded = true;
                        return szXml;
                    }
                    catch (Exception except)
                    {
                        Debug.LogWarning(except.ToString());
                    }
                    finally
                    {
                        reader.Close();
                        cs.Close();
                        fs.Close();
                    }
                };
            }
        }

        m_isLoaded = true;

        // A file that cannot be read is made anew and read back.
        CreateXML();
        return LoadXmlFromEncryptFile(key);
    }

    private static void CreateXML()
    {
        // Default document: a SaveData root with score rows, both sound options on, an empty
        // player name and a zeroed LastUseData, so every getter finds its element after a fresh
        // install.
        XmlDocument doc = new XmlDocument();
        XmlElement saveData = doc.CreateElement("SaveData");

        // Twenty zero-score rows start the table; later scores of 0 are appended below them until
        // the table holds 100.
        for (int n = 0; n < 20; ++n)
        {
            XmlElement nodeData = doc.CreateElement("Data");
            nodeData.SetAttribute("PhoneID", "0");
            nodeData.SetAttribute("Name", string.Empty);
            nodeData.SetAttribute("Level", "0");
            nodeData.SetAttribute("Score", "0");
            saveData.AppendChild(nodeData);
        }

        XmlElement nodeOption = doc.CreateElement("Option");
        nodeOption.SetAttribute("BGM", "1");
        nodeOption.SetAttribute("Sound", "1");
        saveData.AppendChild(nodeOption);

        XmlElement nodeName = doc.CreateElement("PlayerName");
        nodeName.SetAttribute("PlayerName", string.Empty);
        saveData.AppendChild(nodeName);

        XmlElement nodeLastUse = doc.CreateElement("LastUseData");
        nodeLastUse.SetAttribute("PhoneID", "0");
        nodeLastUse.SetAttribute("Name", string.Empty);
        nodeLastUse.SetAttribute("Level", "0");
        nodeLastUse.SetAttribute("Score", "0");
        saveData.AppendChild(nodeLastUse);

        doc.AppendChild(saveData);
        SerializeEncryptObject(doc, doc.GetType(), m_CryptoProvider);
    }
    #endregion
}
