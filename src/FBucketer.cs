/*
 * Turns numeric values into range labels such as "10-20" using named threshold sets.
 * FBucketer.Init loads an XML resource into a static dictionary of FBucketInfo, keyed by each
 * child element's Name attribute. Bucket then looks up a set and formats the range the value falls
 * in. Each FBucketInfo gathers single and stepped thresholds and sorts them ascending, an order
 * IndexOfFirstAbove depends on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using UnityEngine;

public class FBucketInfo
{
	public List<float> Thresholds = new List<float>();

	public bool LoadXml(XmlElement root)
	{
		foreach(XmlNode node in root.ChildNodes)
		{
			if(node.NodeType != XmlNodeType.Element)
				continue;

			XmlElement elem = node as XmlElement;
			if(elem == null)
				continue;

			// Threshold adds one value. Thresholds with Start 0, End 30 and Increment 10 adds 0,
			// 10, 20, 30. An unparsable single value is logged and skipped, while an unparsable
			// series is skipped without a log.
			if(elem.Name == "Threshold")
			{
				float threshold = 0.0f;
				if(float.TryParse(elem.GetAttribute("Value"), NumberStyles.Float, CultureInfo.InvariantCulture, out threshold)== false)
				{
					Debug.LogError("invalid bucket threshold value");
					continue;
				}
				Thresholds.Add(threshold);
			}
			else if(elem.Name == "Thresholds")
			{
				float start = 0.0f;
				if(float.TryParse(elem.GetAttribute("Start"), NumberStyles.Float, CultureInfo.InvariantCulture, out start)== false)
					continue;

				float end = 0.0f;
				if(float.TryParse(elem.GetAttribute("End"), NumberStyles.Float, CultureInfo.InvariantCulture, out end)== false)
					continue;

				float increment = 0.0f;
				if(float.TryParse(elem.GetAttribute("Increment"), NumberStyles.Float, CultureInfo.InvariantCulture, out increment)== false)
					continue;

				for(int i = 0; start + i * increment <= end; ++i)
					Thresholds.Add(start + i * increment);
			}
		}

		// A set with no thresholds returns false, so Init leaves it out of the dictionary.
		if(Thresholds.Count <= 0)
			return false;

		// sort in order of lowest to highest
		Thresholds.Sort();

		return true;
	}

	/// <summary>
	/// Finds the first threshold strictly above the value, except that the last threshold also
	/// matches when equal. With thresholds 10, 20, 30: 5 gives 0, 10 gives 1, 25 gives 2, 30 gives
	/// 2 and 31 gives 3.
	/// </summary>
	public int IndexOfFirstAbove(float value)
	{
		int n = Thresholds.Count;
		for(int i = 0; i < n-1; ++i)
		{
			if(value < Thresholds[i])
				return i;
		}

		if(value <= Thresholds[n-1])
			return n-1;

		return n;
	}

	/// <summary>
	/// With thresholds 10, 20, 30: 5 gives "&lt; 10", 10 gives "10-20", 25 gives "20-30" and 31
	/// gives "&gt; 30".
	/// </summary>
	public string Bucket(float value)
	{
		int index = IndexOfFirstAbove(value);
		if(index == 0)
			return "< " + Thresholds[0];
		if(index >= Thresholds.Count)
			return "> " + Thresholds[Thresholds.Count - 1];

		return Thresholds[index-1].ToString() + "-" + Thresholds[index];
	}
}

public class FBucketer
{
	protected static Dictionary<string, FBucketInfo> mBucketInfos = new Dictionary<string, FBucketInfo>();

	public static void Init(string filename)
	{
		// load the bucket xml file
		XmlDocument doc = new XmlDocument();
		// A null resolver keeps the document from fetching external resources while parsing.
		doc.XmlResolver = null;
		try
		{
			TextAsset textAsset = (TextAsset)Resources.Load(filename, typeof(TextAsset));
			doc.LoadXml (textAsset.text);
			XmlElement root = doc.DocumentElement;
			if(root == null)
			{
				Debug.LogError("Failed to load/parse bucket file");
				return;
			}

			foreach(XmlNode node in root.ChildNodes)
			{
				if(node.NodeType != XmlNodeType.Element)
					continue;

				XmlElement elem = node as XmlElement;
				if(elem == null)
					continue;

				string name = elem.GetAttribute("Name");
				if(name == null)
					continue;

				FBucketInfo info = new FBucketInfo();
				if(info.LoadXml(elem) == false)
					continue;

				// Dictionary.Add throws on a repeated name. The catch below then logs it and stops
				// loading, keeping the sets added so far.
				mBucketInfos.Add(name, info);
			}
		}
		catch(Exception e)
		{
			Debug.LogError ("Failed to load/parse bucket file: " + e);
		}
	}

	/// <summary>
	/// Returns null for an unknown set name, which includes the case where Init was never called or
	/// failed.
	/// </summary>
	public static string Bucket(string bucketInfoName, float value)
	{
		FBucketInfo bucketInfo;
		if(mBucketInfos.TryGetValue(bucketInfoName, out bucketInfo) == false)
			return null;

		return bucketInfo.Bucket(value);
	}
}
