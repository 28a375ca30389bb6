using System.Xml;

public class FTip
{
    public string Text;

    //-----------------------------------------------------------------------------

    public bool LoadXml( XmlElement root )
    {
        // InnerText joins the text of all child nodes, so any markup inside the element is
        // flattened into Text.
        Text = root.InnerText;

        // Not an error to have empty text.  Ignore (don't add)
        // the empty string if present.
        if ( string.IsNullOrEmpty( Text ) )
        {
            return false;
        }

        return true;
    }
}
