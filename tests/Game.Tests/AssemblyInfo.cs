using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Xml;
using Xunit;

// The engine stand-in and FApp are global state: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class TestData
{
    // Tests save and clear data: keep it away from the saved game of a player on this machine.
    [ModuleInitializer]
    internal static void UseOwnDataFolder()
    {
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(Path.GetTempPath(), "MonsterCrewTests"));
    }

    // The root element of a data file's text, for the loaders' LoadXml
    internal static XmlElement Xml(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement;
    }
}
