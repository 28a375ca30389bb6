// Stands in for the CircularBuffer<T> ring buffer library (used by FFPSGraph to keep the last frame times).
// A fixed-capacity buffer: Put appends; when full it overwrites the oldest item if overflow is allowed, otherwise
// it throws. Enumeration runs from the oldest to the newest item. It has none of the library's other members.
using System;
using System.Collections;
using System.Collections.Generic;

public class CircularBuffer<T> : IEnumerable<T>
{
    private readonly T[] mItems;
    private readonly bool mAllowOverflow;
    private int mStart;
    private int mSize;

    public CircularBuffer(int capacity, bool allowOverflow)
    {
        mItems = new T[capacity];
        mAllowOverflow = allowOverflow;
    }

    /// <summary>Number of items held.</summary>
    public int Size
    {
        get { return mSize; }
    }

    public void Put(T item)
    {
        if (mSize == mItems.Length)
        {
            if (!mAllowOverflow)
            {
                throw new InvalidOperationException("CircularBuffer is full");
            }
            mItems[mStart] = item;
            mStart = (mStart + 1) % mItems.Length;
            return;
        }
        mItems[(mStart + mSize) % mItems.Length] = item;
        mSize++;
    }

    public IEnumerator<T> GetEnumerator()
    {
        for (int i = 0; i < mSize; i++)
        {
            yield return mItems[(mStart + i) % mItems.Length];
        }
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}
