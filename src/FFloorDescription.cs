/*
 * Named floor description whose XML children are parsed by Root, an and-node by default;
 * evaluation and post-load work are delegated to Root.
 */
using System.Collections.Generic;
using System.Xml;

[System.Serializable]
public class FFloorDescription
{
	public string Name;
	public FFloorNode Root = new FFloorNodeAnd();

	public void Evaluate( List<FRoomInfo> resultRooms )
	{
		string prefix = new string( ' ', IndentLevel * 3 );
		FApp.Log( prefix + "Evaluate floor description: " + Name );
		Root.Evaluate( resultRooms );
	}

	public bool LoadXml( XmlElement xmlRoot )
	{
		Name = xmlRoot.GetAttribute( "Name" ); // "Lava"
		return Root.LoadXml( xmlRoot ); // recursively load children
	}

	public void PostLoadRooms()
	{
		Root.PostLoadRooms();
	}

	public static int IndentLevel = 1;
}
