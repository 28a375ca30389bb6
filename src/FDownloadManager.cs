using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

/// <summary>
/// Downloads from online.  Users should only every use 'DownloadURL(..)'; the rest are support calls.
/// </summary>
public class FDownloadManager
{
	protected static string							mFilename;
	protected static string							mCacheDirectory;

	public static string							CacheDirectory
	{
		get { return (mCacheDirectory); }
	}


	/// <summary>
	/// (Re)initializes the downloader from cache.  Should not ever need to be called by the user unless they want to
	/// want a hard reset.
	/// </summary>
	public static void	Init()
	{
		mCacheDirectory = Application.persistentDataPath + "/DownloadCache/";
		try
		{
			Directory.CreateDirectory( mCacheDirectory );
		}
		catch( Exception e )
		{
			// Only logged, so later cache file writes fail and are logged in SaveToCache instead.
			Debug.LogError( "could not create cache directory: " + e );
		}
		mFilename = Application.persistentDataPath + "/DownloadCache.xml";

		ReadCacheDB();
		// Rewriting right after reading drops expired entries from the file and creates it if it
		// was missing.
		WriteCacheDB();
	}

	/// <summary>
	/// Reads the cache DB into current mCacheEntries.  Ideally this should only need to be called once.  However, in the event the outside world
	/// needs to talk to the cache and thinks the DB may have changed externally; this gives them an explicit way to recheck the DB.
	/// </summary>
	public static void	ReadCacheDB()
	{
		// Clearing first makes a reread replace the in-memory entries rather than merge into them.
		mCacheEntries.Clear();
		XmlDocument	doc	= new XmlDocument();
		// With no resolver, loading never fetches external DTDs or entities the file refers to.
		doc.XmlResolver	= null;
		try
		{
			doc.Load( mFilename );
			XmlElement	el	= doc.DocumentElement;
			if( el != null )
			{
				LoadCacheDBXml( el );
			}
		}
		catch( FileNotFoundException )
		{
			// it's okay; we'll just overwrite it after this on WriteCacheDB
		}
		catch( Exception e )
		{
			Debug.LogError( "Failed to load/parse download cache db: " + e );
		}
	}



	// Internal xml load method
	public static bool	LoadCacheDBXml( XmlElement root )
	{
		// go through children, look for Entry's.  If they don't match the children to build
		// the list with, skip.

		foreach( XmlNode entry in root.ChildNodes )
		{
			// Skips whitespace, comments and text, so the cast below always yields an element.
			if( entry.NodeType != XmlNodeType.Element )
			{
				continue;
			}

			FDownloadCacheEntry	cacheEntry	= FDownloadCacheEntry.CreateFromXml( entry as XmlElement );
			if( cacheEntry != null )
			{
				// it cached, but check for expiry.  If expired, we do not add it to cache DB at all,
				// and we try to delete the actual cached file (where we can; we may not even be able to
				// determine the cache for deletion).
				bool	okayToAdd	= true;
				if( cacheEntry.IsExpired == true )
				{
					try
					{
						File.Delete( cacheEntry.FullFilename );
						// Only a successful delete drops the expired entry, so an entry whose file
						// could not be deleted stays listed and deletion is retried on the next
						// read.
						okayToAdd	= false;
					}
					catch( Exception e )
					{
						Debug.Log( "could not delete " + cacheEntry.FullFilename + " from cache: " + e );
					}
				}

				if( okayToAdd == true )
				{
					// A duplicate URL in the file makes Add throw, so ReadCacheDB logs it and the
					// entries after it are not loaded.
					mCacheEntries.Add( cacheEntry.OriginalURL, cacheEntry );
				}
			}
		}
		return ( true );
	}

	/// <summary>
	/// Rewrites the current mCacheEntries to the on-disk cache db.
	/// </summary>
	public static void	WriteCacheDB()
	{
		XmlDocument	doc	= new XmlDocument();
		XmlDeclaration	docDeclaration	= doc.CreateXmlDeclaration( "1.0", null, null );
		doc.AppendChild( docDeclaration );

		XmlElement	root	= doc.CreateElement( "DownloadCache" );
		doc.AppendChild( root );

		foreach( KeyValuePair<string, FDownloadCacheEntry> entry in mCacheEntries )
		{
			XmlElement	node	= doc.CreateElement( "Entry" );
			entry.Value.WriteToXml( node );
			root.AppendChild( node );
		}
		// Save exceptions are not caught here, so Init and SaveToCache pass them to their caller.
		doc.Save( mFilename );

	}

	/// <summary>
	/// Looks up the cache entry associated with the given url.
	/// </summary>
	/// <returns>The cache entry for the url, or null if it does not exist in cache.</returns>
	/// <param name="url">URL.</param>
	public static FDownloadCacheEntry GetCacheEntry( string url )
	{
		FDownloadCacheEntry	entry;
		if( mCacheEntries.TryGetValue( url, out entry ) == true )
		{
			return ( entry );
		}
		return ( null );
	}

	/// <summary>
	/// Determines if the given URL exists in the cache.  Returns true if it is in cache, 
	/// false if not.
	/// </summary>
	/// <returns><c>true</c>, if given url is in cache, <c>false</c> otherwise.</returns>
	/// <param name="url">URL.</param>
	public static bool	IsInCache( string url )
	{
		// we do not care if this is valid; this is only for very early checks.
		return ( mCacheEntries.ContainsKey( url ) );
	}

	/// <summary>
	/// Downloads from the given URL.  The URL is truly downloaded from and accessed, so content can be requested from a webserver directly using normal GET arguments
	/// on the request (as in http://service.example/serviceItem?i=ajejfit&t=asdewf and the like).
	/// </summary>
	/// <returns>Download entry to hold the results and wait.</returns>
	/// <param name="url">The URL to download</param>
	/// <param name="saveToCache">Should this result be saved to cache?  (If it is from cache already, it will bypass saving again)</param>
	/// <param name="loadFromCache">Should this check the cache before downloading from the website</param>
	/// <param name="cacheTTL">If saving to cache, the TTL in seconds for it to stayin cache (pass -1 for 'forever').  If a cache entry already exists, it replaces it with 
	/// these values.</param>
	public static FDownloadEntry	DownloadURL( string url, bool saveToCache, bool loadFromCache, float cacheTTL )
	{
		if( loadFromCache == true )
		{
			// check cache and download
			FDownloadCacheEntry	cacheEntry	= GetCacheEntry( url );
			// An entry that exists but is not valid falls through to a fresh download, and a later
			// save reuses its filename.
			if( cacheEntry != null && cacheEntry.IsValid == true )
			{
				// Cache hits are read back from disk with saving off, so the cached file is not
				// written again.
				return ( FDownloadEntry.Create( "file://" + cacheEntry.FullFilename, url, false, 0, true ) );
			}
		}

		// download
		return( FDownloadEntry.Create( url, url, saveToCache, cacheTTL, false ) );
	}

	/// <summary>
	/// Saves the given bytes directly to the cache file for the URL.  This is usually called on behalf of a download entry (DownloadURL).
	/// </summary>
	/// <param name="bytes">Bytes.</param>
	public static void	SaveToCache( string originalURL, byte[] bytes, float cacheTTL )
	{
		// see if we're already cached.  If so we update cache instead of replacing.
		FDownloadCacheEntry	cacheEntry	= GetCacheEntry( originalURL );

		string	filename;
		if( cacheEntry != null )
		{
			// reuse existing cache filename
			filename	= cacheEntry.Filename;
		}
		else
		{
			// new file name; Guids are guaranteed unique
			filename	= Guid.NewGuid().ToString();
		}
		string	fullFilename	= CacheDirectory + filename;
		try
		{
			// FileMode.Create truncates a reused file, so old content never survives past the new
			// length.
			using( var byteWriter	= new FileStream( fullFilename, System.IO.FileMode.Create, FileAccess.Write ) )
			{
				byteWriter.Write( bytes, 0, bytes.Length );
			}
		}
		catch( Exception e )
		{
			Debug.LogError( "could not save cache file for: " + originalURL + " (" + e + ")" );
			// On failure no entry is added or updated and the DB is not rewritten.
			return;
		}

		// A new entry is registered only after its file was written.
		if( cacheEntry == null )
		{
			cacheEntry					= new	FDownloadCacheEntry(); // new entry
			cacheEntry.Filename			= filename;
			cacheEntry.OriginalURL		= originalURL;
			mCacheEntries.Add( originalURL, cacheEntry );
		}

		// regardless, update cache values
		cacheEntry.Created				= DateTime.UtcNow;
		// Values always replace any earlier ones; -1 means the entry never expires.
		cacheEntry.TTL					= cacheTTL;
		cacheEntry.LastAccess			= DateTime.Now;
		// since we modified the cache, resave the DB
		WriteCacheDB();
	}


	/// <summary>
	/// In-memory dictionary mapping URLs to cache entries
	/// </summary>
	protected static Dictionary<string, FDownloadCacheEntry>	mCacheEntries	= new Dictionary<string, FDownloadCacheEntry>();
}
