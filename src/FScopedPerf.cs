using System;
using UnityEngine;

// Minimal implementation of FScopedPerf that can be easily stripped for different
// platforms
public class FScopedPerf : System.IDisposable
{
    protected bool mDisposed = false;

    public FScopedPerf(string name)
    {
    }

    /// <summary>
    /// Intended for a using block; repeated Dispose calls return early.
    /// </summary>
    public void Dispose()
    {
        if(mDisposed)
        {
            return;
        }
        mDisposed = true;
    }
}
