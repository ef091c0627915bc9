/*
 * Tests the command-line tool end to end. Each test writes input files into its own temporary
 * folder and runs the program there with switches such as -s: for the source, -t: for the target,
 * -e: for the encoding and -l: for level detection. It then compares files or console output. Run
 * returns the exit code and standard output, and Convert also asserts success. The PDF and DjVu
 * tests first build their documents, the DjVu one with DjVuLibre's cjb2 and djvm.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using PdfSharp.Pdf;
using Xunit;

namespace OutlineTool.Tests
{
    // Runs the built program as a process, since Main ends with Environment.Exit.
    public class JobTests
    {
        /// <summary>
        /// Nests by leading tabs and puts a tab or a dotted run before the page numbers; TocWritten
        /// is the same tree as the text writer emits it, with a tab before every page.
        /// </summary>
        const string Toc = "Intro\t1\n\tPart A .... 2\n\t\tDeep 3\nSecond 5\n";
        const string TocWritten = "Intro\t1\n\tPart A\t2\n\t\tDeep\t3\nSecond\t5\n";
        /// <summary>
        /// xUnit creates a class instance per test, so each test gets a fresh folder.
        /// </summary>
        readonly string folder = Directory.CreateTempSubdirectory().FullName;

        int Run(out string output, params string[] args)
        {
            // The working directory is the test folder, so relative file names in the arguments
            // resolve there.
            ProcessStartInfo info = new ProcessStartInfo("dotnet") { WorkingDirectory = folder, RedirectStandardOutput = true };
            info.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "OutlineTool.dll"));
            foreach (string arg in args)
                info.ArgumentList.Add(arg);
            using (Process process = Process.Start(info))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        string Convert(params string[] args)
        {
            string output;
            // The program's output becomes the failure message when the exit code is not zero.
            Assert.True(Run(out output, args) == 0, output);
            return output;
        }

        string FileText(string name)
        {
            return File.ReadAllText(Path.Combine(folder, name));
        }

        void WriteFile(string name, string text)
        {
            File.WriteAllText(Path.Combine(folder, name), text);
        }

        [Fact]
        public void HelpPrintsUsage()
        {
            string output;
            // No arguments give a non-zero exit code and the same usage text as -h.
            Assert.NotEqual(0, Run(out output));
            Assert.Contains("OutlineTool 1.1.6.3", output);
            Run(out output, "-h");
            Assert.Contains("OutlineTool 1.1.6.3", output);
        }

        [Fact]
        public void PrintEncodingsListsCodePages()
        {
            Assert.Contains(" windows-1252 ", Convert("-print-encodings"));
        }

        [Fact]
        public void TextToXmlWithLevels()
        {
            WriteFile("Toc.txt", Toc);
            Convert("-s:Toc.txt");
            // Giving only a source writes Toc.txt.xml beside it, which this line converts back to
            // text.
            Convert("-s:Toc.txt.xml", "-t:out.txt");
            Assert.Equal(TocWritten, FileText("out.txt"));
            WriteFile("toc.txt", "1. One 1\n1.1 Sub 2\n");
            // With -l:INDEX the lines take their levels from "1." and "1.1" rather than from tabs.
            Convert("-l:INDEX", "-s:toc.txt", "-t:out.txt");
            Assert.Equal("1. One\t1\n\t1.1 Sub\t2\n", FileText("out.txt"));
        }

        [Fact]
        public void EncodingOption()
        {
            // The file holds é as a single Latin-1 byte, which windows-1252 decodes to the same
            // character.
            File.WriteAllBytes(Path.Combine(folder, "w.txt"), Encoding.Latin1.GetBytes("Café\t1\n"));
            Convert("-e:windows-1252", "-s:w.txt", "-t:w.xml");
            Assert.Contains("Café", FileText("w.xml"));
            WriteFile("u.txt", "Crème 2\n");
            Convert("-e:auto", "-s:u.txt", "-t:u.xml");
            Assert.Contains("Crème", FileText("u.xml"));
        }

        [Fact]
        public void XmlToTextAndXml()
        {
            // The title holds escaped &, <, > and quotes, which must come out as plain characters
            // in text and survive an XML round trip.
            WriteFile("toc.xml", "<outline><item title=\"A &amp; &lt;B&gt; &quot;C&quot;\" page=\"3\"><item title=\"D\" page=\"4\"/></item></outline>");
            Convert("-s:toc.xml", "-t:out.txt");
            Assert.Equal("A & <B> \"C\"\t3\n\tD\t4\n", FileText("out.txt"));
            Convert("-s:toc.xml", "-t:copy.xml");
            Convert("-s:copy.xml", "-t:copy.txt");
            Assert.Equal(FileText("out.txt"), FileText("copy.txt"));
        }

        [Fact]
        public void ErrorsEndWithMessageAndExitCode()
        {
            WriteFile("toc.txt", Toc);
            string output;
            // Each case expects a non-zero exit and a message naming the cause.
            Assert.NotEqual(0, Run(out output, "-t:out.xml"));
            Assert.Contains("do not specify source", output);
            Assert.Contains("Usage:", output);
            Assert.NotEqual(0, Run(out output, "-s:missing.txt"));
            Assert.Contains("missing.txt not found", output);
            Assert.NotEqual(0, Run(out output, "-s:toc.txt", "-t:missing.pdf"));
            Assert.Contains("missing.pdf not found", output);
            Assert.NotEqual(0, Run(out output, "-s:toc.txt", "-e:no-such-encoding"));
            Assert.Contains("Error: 'no-such-encoding'", output);
            Assert.NotEqual(0, Run(out output, "-s:toc.txt", "-t:out.doc"));
            Assert.Contains("Error: Unsupported file format: out.doc", output);
            // With -v the output also holds verbose trace lines and the stack trace of the
            // failure.
            Assert.NotEqual(0, Run(out output, "-v", "-s:toc.txt", "-t:out.doc"));
            Assert.Contains("Levels detection: TabCharacter", output);
            Assert.Contains("at HandyOutliner.IO.OutlineSource.WriteToFile", output);
        }

        [Fact]
        public void PdfBookmarksWrittenAndRead()
        {
            PdfDocument document = new PdfDocument();
            // Five pages cover page 5, the highest page in Toc.
            for (int i = 0; i < 5; i++)
                document.AddPage();
            document.Save(Path.Combine(folder, "book.pdf"));
            WriteFile("toc.txt", Toc);
            Convert("-s:toc.txt", "-t:book.pdf");
            Convert("-s:book.pdf");
            Convert("-s:book.pdf.xml", "-t:out.txt");
            Assert.Equal(TocWritten, FileText("out.txt"));
        }

        [Fact]
        public void DjVuBookmarksWrittenAndRead()
        {
            WriteFile("page.pbm", "P1\n1 1\n0\n");
            // A one-pixel bitmap is encoded as one DjVu page and then bundled twice, so the
            // document has the two pages that the bookmarks point to.
            Process.Start("cjb2", new[] { Path.Combine(folder, "page.pbm"), Path.Combine(folder, "page.djvu") }).WaitForExit();
            Process.Start(new ProcessStartInfo("djvm", "-c book.djvu page.djvu page.djvu") { WorkingDirectory = folder }).WaitForExit();
            WriteFile("toc.txt", "Café \"Q\"\t1\n\tTwo\t2\n");
            Convert("-s:toc.txt", "-t:book.djvu");
            Convert("-s:book.djvu", "-t:out.dsed");
            // In the djvused script é appears as two octal UTF-8 bytes, quotes are escaped with
            // backslashes, and each depth adds one space of indentation.
            Assert.Equal("(bookmarks\n (\"Caf\\303\\251 \\\"Q\\\"\" \"#1\"\n  (\"Two\" \"#2\")))\n", FileText("out.dsed"));
        }
    }
}
