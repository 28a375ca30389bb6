using System;
using System.IO;
using System.Xml;

/// <summary>
/// Individual entry for a FDownloadCacheEntry element -- this is an internal class exposed for 
/// viewing of the cache XML file.
/// </summary>
public class FDownloadCacheEntry
{
	/// <summary>
	/// The original URL of the cache file.  This is used both on reading the XML file and on later calls
	/// to the downloader; on a cache check, the associated cache file name is returned.
	/// </summary>
	public string				OriginalURL;

	/// <summary>
	/// The filename of the cache entry.  This should NOT be taken as an absolute filename;
	/// instead the download manager decorates this with the necessary cache directory information.
	/// </summary>
	public string				Filename;
	

	/// <summary>
	/// LastAccess is set whenever the download manager saves the entry to cache.
	/// </summary>
	public DateTime				LastAccess;

	/// <summary>
	/// Created is set whenever the cached file is (re)saved.  It is used in deciding cache
	/// file expiration/deletion.
	/// </summary>
	public DateTime				Created;

	/// <summary>
	/// TTL (time to live) dictates how long after Created this entry stays in cache before being purged.
	/// Value is in seconds.  If set to -1, the entry is never purged (stays forever).
	/// </summary>
	public float				TTL				=	-1;
	

	/// <returns>Full filename to the on-disk location for the cache</returns>
	public string				FullFilename
	{
		get { return ( FDownloadManager.CacheDirectory + Filename ); }
	}


	/// <summary>
    /// Attempts to create from the given xml node
    /// </summary>
    /// <param name="root">Root.</param>
    public static FDownloadCacheEntry	CreateFromXml( XmlElement root )
    {
    	FDownloadCacheEntry	entry	= new FDownloadCacheEntry();
    	if( entry.LoadFromXml( root ) == false )
    	{
    		return ( null );
    	}
    	return ( entry );
    }


    /// <summary>
    /// Loads the xml cache element into this cache entry
    /// </summary>
	/// <returns><c>true</c>, if from xml was loaded, <c>false</c> otherwise.</returns>
	/// <param name="root">Root.</param>
	public bool	LoadFromXml( XmlElement root )
	{
		Filename		= root.GetAttribute( "Filename" );
		if( string.IsNullOrEmpty( Filename ) == true )
		{
			return ( false );
		}

		OriginalURL		= root.GetAttribute( "OriginalURL" );

		if( File.Exists( FullFilename ) == false )
		{
			UnityEngine.Debug.LogError( "File '" + Filename + "' in download cache db for '" + OriginalURL + "' but was not found, purging from db" );
			return ( false );
		}
		if( string.IsNullOrEmpty( OriginalURL ) == true )
		{
			return ( false );
		}

		long	ticks;
		if( Int64.TryParse( root.GetAttribute( "LastAccess" ), out ticks ) == false )
		{
			return ( false );
		}
		LastAccess	= DateTime.FromFileTimeUtc( ticks );

		// Created
		if( Int64.TryParse( root.GetAttribute( "Created" ), out ticks) == false )
		{
			return ( false );
		}
		Created		= DateTime.FromFileTimeUtc( ticks );
        
		// TTL
		if( float.TryParse( root.GetAttribute( "TTL" ), out TTL ) == false )
		{
			TTL = -1;
		}

		return ( true );
	}

	/// <summary>
	/// Write this entry to the given node
	/// </summary>
	/// <param name="node">Node.</param>
	public void		WriteToXml( XmlElement node )
	{
		node.SetAttribute( "OriginalURL", OriginalURL );
		node.SetAttribute( "Filename", Filename );
		node.SetAttribute( "LastAccess", LastAccess.ToFileTimeUtc().ToString() );
		node.SetAttribute( "Created", Created.ToFileTimeUtc().ToString() );

		// always include Roundtrip format
		node.SetAttribute( "TTL", TTL.ToString( "R" ) );
	}



	/// <returns><c>true</c> if the cache TTL has lapsed, <c>false</c> otherwise.</returns>
	public bool	IsExpired
	{
		get
		{
			if( TTL < 0 )
			{
				return ( false );	// negative TTL is never expired
			}
			double	secondsSinceCreated	= (DateTime.UtcNow - Created).TotalSeconds;
			if( secondsSinceCreated > TTL )
			{
				return ( true );
			}
			return ( false );
		}
	}

	public bool		IsValid
	{
		get
		{
			if( IsExpired == true )
			{
				return ( false );
			}
			if( File.Exists( FullFilename ) == false )
			{
				return ( false );
			}
			return ( true );
		}
	}
}
