using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class FAdPlacement
{
    public string Name { get; set; }
    protected SelectTypes mSelectType;
    protected int mCurrentIndex;
    protected List<FAdPlacementEntry> mEntries = new List<FAdPlacementEntry>();

    protected FAdPlacementEntry SelectRandom()
    {
        int totalWeight = 0;
        foreach (FAdPlacementEntry entry in mEntries)
        {
            if (entry.IsReady())
            {
                totalWeight += entry.Weight;
            }
        }

        if (totalWeight <= 0)
        {
            return null;
        }

        int selectedWeight = FApp.Random.RangeInt(0, totalWeight - 1);

        int weight = 0;
        foreach (FAdPlacementEntry entry in mEntries)
        {
            if (!entry.IsReady())
            {
                continue;
            }

            weight += entry.Weight;
            if (selectedWeight < weight)
            {
                return entry;
            }
        }

        return null;
    }

    protected FAdPlacementEntry SelectCycle(bool shuffleOnRollover)
    {
        for (int i = 0; i < mEntries.Count; i++)
        {
            mCurrentIndex++;
            if (mCurrentIndex >= mEntries.Count)
            {
                if (shuffleOnRollover && mEntries.Count > 2)
                {
                    int swapIndex = (int)FApp.Random.RangeUInt(0, (uint)(mEntries.Count - 2));
                    FAdPlacementEntry temp = mEntries[swapIndex];
                    mEntries[swapIndex] = mEntries[0];
                    mEntries[0] = temp;
                    FUtil.Shuffle(mEntries, 1, -1);
                }
                mCurrentIndex = 0;
            }

            if (mEntries[mCurrentIndex].IsReady())
            {
                return mEntries[mCurrentIndex];
            }
        }

        return null;
    }

    protected FAdPlacementEntry Select()
    {
        switch (mSelectType)
        {
            case SelectTypes.Random:
                return SelectRandom();

            case SelectTypes.Cycle:
                return SelectCycle(false);

            case SelectTypes.ShuffledCycle:
                return SelectCycle(true);
        }

        return null;
    }

    public void Show()
    {
        FAdPlacementEntry entry = Select();
        if (entry != null)
        {
            entry.Show();
        }
    }

    public bool LoadXml(XmlElement root)
    {
        Name = root.GetAttribute("Name");
        if (string.IsNullOrEmpty(Name))
        {
            return false;
        }

        if (!FUtil.EnumTryParse(root.GetAttribute("SelectType"), ref mSelectType))
        {
            return false;
        }

        foreach (XmlNode entryNode in root.ChildNodes)
        {
            if (entryNode.NodeType != XmlNodeType.Element)
            {
                continue;
            }

            XmlElement entryElement = entryNode as XmlElement;
            if (entryElement == null)
            {
                continue;
            }

            FAdPlacementEntry entry = FAdPlacementEntry.CreateFromXml(entryElement);
            if (entry != null)
            {
                mEntries.Add(entry);
            }
        }

        if (mEntries.Count <= 0)
        {
            return false;
        }

        mCurrentIndex = mEntries.Count - 1;

        return true;
    }

    public enum SelectTypes
    {
        Random,
        Cycle,
        ShuffledCycle
    }
}
