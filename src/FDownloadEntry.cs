using HTTP;
using UnityEngine;

public class FDownloadEntry : MonoBehaviour
{
	/// <param name="downloadEntry">The entry being downloaded</param>
	public delegate void SuccessHandler( FDownloadEntry downloadEntry );

	/// <param name="downloadEntry">The entry being downloaded</param>
	/// <param name="errorMessage">Error message describing why the download failed</param>
	public delegate void FailedHandler( FDownloadEntry downloadEntry, string errorMessage );

	public event SuccessHandler	Succeeded;
	public event FailedHandler	Failed;

	// Only one of mDownloader and mHTTPRequest is set, depending on whether this is
	// from-cache or not
	protected WWW				mDownloader			= null;
	protected Request           mHTTPRequest        = null;
	protected string            mOriginalURL        = null;


	/// <returns>The result of FDownloadManager.DownloadURL(..)</returns>
	public string	OriginalURL
	{
		get { return mOriginalURL; }
	}

	/// <returns>Actual URI used in download.  In most cases this will be equal to that returned by OriginalURL().  However in cases of redirects
	/// (such as for a file already in the cache) this may be different.  As a general rule should always be *equal* to or *extend* the 
	/// OriginalURL, but will very likely end in "file://..." in the event the requested file is already in the cache.</returns>
	public string	URL
	{
		get { return ( FromCache ? mDownloader.url : mOriginalURL ); }
	}
	
	/// <returns>The time-to-live when this entry will be saved to cache, or 0 if this is a cache hit (-1 if it should not be cached).  If it will
	/// be saved to cache, it will be saved with this TTL.  Setting this to -1 will also prevent it from saving to cache, but you have to set
	/// that upon the download call.  This is a convenience to change this after the fact; for example if the content has been discovered to be
	/// finite and you want to update the TTL associated.</returns>
	public float	CacheTTL
	{
		get; set;
	}


	/// <returns>True if this was retrieved from cache, false if it was downloaded from source.</returns>
	public bool		FromCache
	{
		get; set;
	}


	/// <returns>The bytes of the downloaded resource, or null if failed to download</returns>
	public byte[]	Bytes
	{
		get
		{
			if( FromCache == true )
			{
				return (mDownloader.bytes);
			}
			else if( mHTTPRequest.response == null )
			{
				return null;
			}
			return ( mHTTPRequest.response.Bytes );
		}
	}

	public Texture2D MakeTexture2D()
	{
		if( FromCache )
		{
			return mDownloader.textureNonReadable;
		}
		else if( mHTTPRequest.response == null )
		{
			return null;
		}
		else
		{
			Texture2D texture = new Texture2D( 4, 4, TextureFormat.ARGB32, false );
			texture.LoadImage( Bytes );
			return texture;
		}
	}



	public static FDownloadEntry Create( string url, string originalURL, bool saveToCache, float cacheTTL, bool fromCache )
	{
		GameObject	gObject	= new GameObject( "zDownloadEntry(" + url + ")" );
		DontDestroyOnLoad( gObject );
		FDownloadEntry	entry	= gObject.AddComponent<FDownloadEntry>();
		if( fromCache == true )
		{
			entry.mDownloader	= new WWW( url );
		}
		else
		{
			entry.mHTTPRequest      = new Request( "GET", url );
			entry.mHTTPRequest.Send();
		}
		entry.mOriginalURL		= originalURL;
		entry.CacheTTL			= cacheTTL;
		entry.FromCache			= fromCache;
		entry.StartCoroutine( entry.InternalWait( saveToCache ) );
		return entry;
	}

	protected System.Collections.IEnumerator InternalWait( bool saveToCache )
	{
		string	errorMessage	= null;

		if( FromCache == true )
		{
			yield return mDownloader;

			errorMessage	= mDownloader.error;
		}
		else
		{
			while( mHTTPRequest.isDone == false )
			{
				yield return null;
			}

			if( mHTTPRequest.exception != null )
			{
				errorMessage    = mHTTPRequest.exception.ToString();
			}
			else if( mHTTPRequest.response.status != 200 )
			{
				errorMessage    = mHTTPRequest.response.status.ToString();
			}
		}

		if( errorMessage != null )
		{
			if( Failed != null )
			{
				Failed( this, errorMessage );
			}
		}
		else
		{
			if( Succeeded != null )
			{
				Succeeded( this );
			}
			if( saveToCache == true )
			{
				// Overwrite cache value, if we are saving to cache
				FDownloadManager.SaveToCache( mOriginalURL, Bytes, CacheTTL );
			}
		}
		Destroy( gameObject );
	}

	/// <summary>
	/// Cancel this entry.  Will fire no callbacks.
	/// </summary>
	public void		Cancel()
	{
		StopAllCoroutines();
		Destroy( gameObject );
	}
}
