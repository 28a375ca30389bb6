/*
 * A named, prioritized list of floor names read from XML, handed out in order and reshuffled
 * whenever the list is exhausted.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class FFloorNameSet
{
	public List< string > Names = new List< string >();
	protected int mCurrentIndex = 0;

	public string Name { get; set; }
	public int Priority { get; set; }

	public bool LoadXml( XmlElement root )
	{
		Name = root.GetAttribute( "Name" );
		int priority;
		// A missing or non-numeric Priority parses as 0.
		int.TryParse( root.GetAttribute( "Priority" ), out priority );
		Priority = priority;
		foreach ( XmlNode child in root.ChildNodes )
		{
			// ignore comments
			if ( child.NodeType != XmlNodeType.Element )
			{
				continue;
			}
			Names.Add( child.InnerText );
		}
		// Starting at Count makes the first SelectName call reshuffle before returning a name.
		mCurrentIndex = Names.Count;
		if ( Names.Count <= 0 )
		{
			return false;
		}
		return true;
	}

	public string SelectName()
	{
		mCurrentIndex++;
		if ( mCurrentIndex >= Names.Count )
		{
			// shuffle everything but the element zero
			if ( Names.Count > 2 )
			{
				// With two or fewer names they repeat in load order; otherwise a random entry is
				// swapped into slot 0 before the rest is shuffled.
				int swapIndex = FApp.Random.RangeInt( 0, Names.Count - 2 );
				string swapName = Names[ swapIndex ];
				Names[ swapIndex ] = Names[ 0 ];
				Names[ 0 ] = swapName;

				FUtil.Shuffle( Names, 1 );
			}
			mCurrentIndex = 0;
		}

		return Names[ mCurrentIndex ];
	}
}
