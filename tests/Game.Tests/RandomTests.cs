using System.Collections.Generic;
using Xunit;

public class RandomTests
{
    [Fact]
    public void SameSeedGivesSameSequenceAndOtherSeedDiffers()
    {
        UnityEngine.Engine.Reset();

        Assert.Equal(Draw(new FRandom(1234)), Draw(new FRandom(1234)));
        Assert.NotEqual(Draw(new FRandom(1234)), Draw(new FRandom(1235)));
    }

    private static List<double> Draw(FRandom random)
    {
        List<double> values = new List<double>();
        for (int i = 0; i < 20; i++)
        {
            values.Add(random.RangeInt(0, 1000));
            values.Add(random.RangeUInt(0, 1000));
            values.Add(random.RangeFloat(0f, 1f));
            values.Add(random.RangeDouble(0.0, 1.0));
        }
        return values;
    }
}
