using System.Xml;
using Xunit;

public class StatTests
{
    static FStatManager LoadStats(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        FStatManager manager = new FStatManager();
        manager.LoadXml(doc.DocumentElement);
        return manager;
    }

    [Fact]
    public void FloatStatCountsFloatsAndReportsItsType()
    {
        UnityEngine.Engine.Reset();
        FStatManager stats = LoadStats("<Stats><Stat Name=\"LifetimeGameTime\" Type=\"CounterFloat\" Action=\"AddTime\" State=\"Active\"/></Stats>");

        stats.Event(null, FStat.StatAction.AddTime, 1.25f);
        stats.Event(null, FStat.StatAction.AddTime, 2.5f);

        FStat time = stats.GetStat("LifetimeGameTime");
        Assert.Equal(FStat.StatType.CounterFloat, time.Type);
        Assert.Equal(3.75f, time.GetCountFloat());
    }
}
