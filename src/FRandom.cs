/*
 * Wraps a Mersenne Twister generator with inclusive and exclusive range helpers.
 */
using UnityEngine;

public class FRandom
{
    protected NPack.MersenneTwister mMT;

    public FRandom()
    {
        mMT = new NPack.MersenneTwister();
    }

    public FRandom(int seed)
    {
        SetSeed(seed);
    }

    public void SetSeed(int seed)
    {
        // A negative seed selects the generator's default seeding instead of a fixed sequence.
        if (seed < 0)
            mMT = new NPack.MersenneTwister();
        else
            mMT = new NPack.MersenneTwister(seed);
    }

    public uint RangeUInt(uint minInclusive, uint maxInclusive)
    {
        return mMT.NextUInt32(minInclusive, maxInclusive + 1);
    }

    public int RangeInt(int minInclusive, int maxInclusive)
    {
        // Adds one to the upper bound to make it inclusive, so RangeInt(1, 6) calls Next(1, 7).
        return mMT.Next(minInclusive, maxInclusive + 1);
    }

    public int RangeIntExclusive(int minInclusive, int maxExclusive)
    {
        return mMT.Next(minInclusive, maxExclusive);
    }

    public float RangeFloat(float min, float max)
    {
        // Divides a 32-bit value by 2^32 to scale it into the unit interval before mapping it onto
        // min..max.
        float u = mMT.NextUInt32() / 4.294967296E9f;
        return min + (max - min) * u;
    }

    public double RangeDouble(double min, double max)
    {
        double u = mMT.NextDouble(true);
        return min + (max - min) * u;
    }
}
