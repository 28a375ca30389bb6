using System.Collections.Generic;
using System.Linq;
using Xunit;

public class UtilTests
{
    [Theory]
    [InlineData("Chapter 1: The Haunted Tower", 2, "Chapter 1: The\nHaunted Tower")]
    [InlineData("one two three four five six", 3, "one two\nthree four\nfive six")]
    [InlineData("Monster", 2, "Monster")]
    public void BalancedWordWrapBreaksAtSpacesIntoEvenLines(string text, int lines, string expected)
    {
        Assert.Equal(expected, FUtil.BalancedWordWrap(text, lines));
    }

    [Theory]
    [InlineData(59.9f, "0:59")]
    [InlineData(125f, "2:05")]
    [InlineData(3725f, "1:02:05")]
    public void TimeIntervalToStringShowsMinutesAndHours(float seconds, string expected)
    {
        Assert.Equal(expected, FUtil.TimeIntervalToString(seconds));
    }

    [Fact]
    public void EnumTryParseLeavesTheValueAloneOnABadName()
    {
        FType type = FType.TypeFire;

        Assert.False(FUtil.EnumTryParse("TypeDragon", ref type));
        Assert.Equal(FType.TypeFire, type);
        Assert.True(FUtil.EnumTryParse("TypeGhost", ref type));
        Assert.Equal(FType.TypeGhost, type);
    }

    [Fact]
    public void ShuffleKeepsTheElementsAndStaysBetweenStartAndEnd()
    {
        UnityEngine.Engine.Reset();
        FApp.Random = new FRandom(7);
        List<int> list = Enumerable.Range(0, 20).ToList();

        FUtil.Shuffle(list, 5, 14);

        Assert.Equal(Enumerable.Range(0, 5), list.Take(5));
        Assert.Equal(Enumerable.Range(15, 5), list.Skip(15));
        Assert.Equal(Enumerable.Range(5, 10), list.Skip(5).Take(10).OrderBy(i => i));
        Assert.NotEqual(Enumerable.Range(5, 10), list.Skip(5).Take(10));
    }

    [Fact]
    public void PhysicsLayersMapIgnoreRaycastToUnitysBuiltInLayer()
    {
        UnityEngine.Engine.Reset();
        FPhysicsLayers.Init();

        Assert.Equal(1 << 2, FPhysicsLayers.GetLayerMask(Layers.IgnoreRaycast));
        Assert.Equal(FPhysicsLayers.GetLayerCollisionMaskByIndex(2), FPhysicsLayers.GetLayerCollisionMask(Layers.IgnoreRaycast));
    }

    [Fact]
    public void ASpriteAnimationShowsEachFrameForAnEqualShareOfItsLoop()
    {
        UnityEngine.Engine.Reset();
        FSimpleSpriteAnim anim = UnityEngine.ScriptableObject.CreateInstance<FSimpleSpriteAnim>();
        anim.NumFrames = 4;
        anim.FramesPerSecond = 4f;
        anim.UpdateInfo();

        int[] shown = new int[4];
        for (int i = 0; i < 200; i++)
            shown[anim.GetFrameForWrappedTime(anim.GetWrappedTime(i / 100f))]++;

        Assert.Equal(new[] { 50, 50, 50, 50 }, shown);
    }
}
