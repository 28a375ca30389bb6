/*
 * Builds a name-keyed table of buffs from an XML resource, where FBuff loads each element child of
 * the root and each accepted buff gets a sequential ID. CreateFromXmlFile reads the text resource
 * and logs any failure instead of throwing it. LoadXml rebuilds the table, and the two GetBuff
 * overloads look buffs up by name or by ID.
 */
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FBuffManager
{
    /// <summary>
    /// Rebuilt from scratch by each LoadXml call.
    /// </summary>
    protected Dictionary<string, FBuff> mBuffs;

    public FBuffManager()
    {
    }

    public static FBuffManager CreateFromXmlFile(string filename)
    {
        FBuffManager buffManager = new FBuffManager();
        XmlDocument xmlDocument = new XmlDocument();
        try
        {
            TextAsset textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
            xmlDocument.LoadXml(textAsset.text);
            XmlElement documentElement = xmlDocument.DocumentElement;
            if (documentElement == null)
            {
                Debug.LogError("Failed to parse Buffs file.");
            }
            else
            {
                buffManager.LoadXml(documentElement);
            }
        }
        catch
        {
            Debug.LogError("Failed during load of Buffs file.");
        }
        return buffManager;
    }

    public bool LoadXml(XmlElement root)
    {
        mBuffs = new Dictionary<string, FBuff>();
        // IDs count accepted buffs only. For elements A, a failing B, C and a second A, A gets 0
        // and C gets 1, and neither B nor the duplicate uses an ID.
        int nextID = 0;
        bool allGood = true;
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            FBuff buff = new FBuff();
            if (!buff.LoadXml(childNode as XmlElement))
            {
                allGood = false;
            }
            else if (mBuffs.ContainsKey(buff.Name))
            {
                // A duplicate is logged and skipped but does not make the result false; the first
                // buff with that name is kept.
                Debug.LogError(string.Concat("Duplicate Buff name: ", buff.Name));
            }
            else
            {
                buff.ID = nextID;
                nextID++;
                mBuffs.Add(buff.Name, buff);
            }
        }
        return allGood;
    }

    public FBuff GetBuff(string name)
    {
        FBuff buff = null;
        if (mBuffs.TryGetValue(name, out buff))
        {
            return buff;
        }
        return null;
    }

    /// <summary>
    /// Scans every buff in turn; IDs are unique within one load, so at most one matches.
    /// </summary>
    public FBuff GetBuff(int id)
    {
        foreach (KeyValuePair<string, FBuff> entry in mBuffs)
        {
            if (entry.Value.ID == id)
            {
                return entry.Value;
            }
        }
        return null;
    }
}
