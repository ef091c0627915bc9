using System.IO;
using HandyOutliner;
using HandyOutliner.IO;
using Xunit;

namespace OutlineTool.Tests
{
    public class TextSourceTests
    {
        // Reads the text with the given detection and writes it back as text.
        static string Levels(string text, TextSource.DetectLevelBy detection)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            TextSource.OptionsHandler = delegate(ref TextSource.Statistic statistic, ref TextSource.ReadOptions options)
            {
                options.LevelsDetection = detection;
                return statistic.LinesStartingWithTab < 3;
            };
            OutlineModel outline = new OutlineModel();
            TextSource.Read(path, outline, null);
            TextSource.Write(path, outline);
            return File.ReadAllText(path);
        }

        [Fact]
        public void LevelDetectionRules()
        {
            string indexed = "1. A 1\n1.2 B 2\n1.2.3. C 3\n";
            Assert.Equal("1. A\t1\n\t1.2 B\t2\n\t\t1.2.3. C\t3\n", Levels(indexed, TextSource.DetectLevelBy.Auto));
            Assert.Equal("1. A\t1\n1.2 B\t2\n1.2.3. C\t3\n", Levels(indexed, TextSource.DetectLevelBy.TabCharacter));
            // Tabs win over indexes in Auto; a line two levels deeper goes one below
            Assert.Equal("1. A\t1\n\t1.2 B\t2\n", Levels("1. A 1\n\t\t1.2 B 2\n", TextSource.DetectLevelBy.Auto));
            Assert.Equal("A\t1\nB\t2\n", Levels("\tA 1\n\t\tB 2\n", TextSource.DetectLevelBy.None));
            Assert.Equal("A\t1\n1.2 B\t2\n", Levels("A 1\n\nno page\n 1.2 B 2\n", TextSource.DetectLevelBy.TabCharacter));
            // The handler's false stops the read
            Assert.Equal("", Levels("\tA 1\n\tB 2\n\tC 3\n", TextSource.DetectLevelBy.Auto));
        }
    }
}
