using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FBuffManager
{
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
        int num = 0;
        bool flag = true;
        foreach (XmlNode childNode in root.ChildNodes)
        {
            if (childNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }
            FBuff fBuff = new FBuff();
            bool flag1 = fBuff.LoadXml(childNode as XmlElement);
            if (!flag1)
            {
                flag = false;
            }
            else if (mBuffs.ContainsKey(fBuff.Name))
            {
                Debug.LogError(string.Concat("Duplicate Buff name: ", fBuff.Name));
            }
            else
            {
                fBuff.ID = num;
                num++;
                mBuffs.Add(fBuff.Name, fBuff);
            }
        }
        return flag;
    }

    public FBuff GetBuff(string name)
    {
        FBuff fBuff = null;
        if (mBuffs.TryGetValue(name, out fBuff))
        {
            return fBuff;
        }
        return null;
    }

    public FBuff GetBuff(int id)
    {
        foreach (KeyValuePair<string, FBuff> mBuff in mBuffs)
        {
            if (mBuff.Value.ID == id)
            {
                return mBuff.Value;
            }
        }
        return null;
    }
}
