/*
 * Moves a DjVu document's outline to and from an OutlineModel by running the external djvused
 * tool, and leaves the script syntax to DsedSource. Read parses djvused's print-outline output.
 * Write saves the formatted model to a temporary script, which set-outline loads and -s saves into
 * the document. Run launches djvused for both.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace HandyOutliner.IO
{
    // Reads and writes the outline of DjVu documents through DjVuLibre's djvused.
    public static class DjVuSource
    {
        public static void CheckDjvuInstalled()
        {
            try
            {
                // With no arguments djvused only has to start; a missing executable surfaces as
                // Win32Exception from Process.Start.
                Process.Start(new ProcessStartInfo("djvused") { RedirectStandardError = true }).WaitForExit();
            }
            catch (Win32Exception)
            {
                throw new Exception("DjVuLibre's djvused is needed for DjVu documents; install DjVuLibre (Debian: djvulibre-bin).");
            }
        }

        public static void Read(string path, OutlineModel outline)
        {
            DsedSource.Read(Run(path, "-e", "print-outline"), outline);
        }

        // Replaces the outline and saves the document in place.
        public static void Write(string path, OutlineModel outline)
        {
            string script = Path.GetTempFileName();
            try
            {
                File.WriteAllText(script, DsedSource.Format(outline));
                Run(path, "-e", "set-outline " + script, "-s");
            }
            finally
            {
                // Runs even when djvused fails, so the temporary script is removed on failure too.
                File.Delete(script);
            }
        }

        static string Run(params string[] arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo("djvused") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string argument in arguments)
                info.ArgumentList.Add(argument);
            TraceOutput.Verbose("djvused \"" + string.Join("\" \"", arguments) + "\"");
            using (Process process = Process.Start(info))
            {
                // Standard error is drained in the background while standard output is read, so
                // neither pipe can fill and stall djvused.
                Task<string> error = process.StandardError.ReadToEndAsync();
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("djvused failed: " + output + error.Result);
                return output;
            }
        }
    }
}
