/*
 * Turns the command-line arguments into settings and then checks them before any file work starts.
 * Parse reads each "key:value" argument into the public fields. Validate must then run: it
 * resolves Source and Target to full paths, fills in a default Target, and sets IsNeedPrintUsage
 * when the help text should be shown. Failures come back as false with an error already traced,
 * not as exceptions.
 */
using HandyOutliner;
using HandyOutliner.IO;
using System;
using System.IO;
using System.Text;

namespace OutlineTool
{
    class Options
    {
        /// <summary>
        /// Holds the path exactly as typed until Validate replaces it with the full path; Target
        /// gets the same treatment.
        /// </summary>
        public string Source;
        public string Target;
        public bool Verbose;
        public TextSource.DetectLevelBy LevelsDetection = TextSource.DetectLevelBy.Auto;
        public string Encoding;
        public bool PrintEncodings;
        public bool IsNeedPrintUsage;
        /// <summary>
        /// Kept only so Validate can tell a run with no arguments at all from one with arguments
        /// that just don't name a source.
        /// </summary>
        string[] args;

        Options(string[] args)
        {
            this.args = args;
        }

        /// <summary>
        /// Builds options only through this method; the constructor is private. Unknown keys are
        /// silently ignored, and a repeated key overwrites the earlier value.
        /// </summary>
        public static Options Parse(string[] args)
        {
            Options options = new Options(args);
            for (int i = 0; i < args.Length; i++)
            {
                string arg = args[i].Trim();
                if (String.IsNullOrEmpty(arg))
                    continue;

                // Splits at the first colon only, so "--Source:C:\a.txt" gives key "source" and
                // value "C:\a.txt". A colon at position 0 is not treated as a separator, so the
                // whole argument becomes a key that matches nothing.
                int index = arg.IndexOf(':');
                string key;
                string value = null;
                if (index > 0) {
                    // Trim removes dashes only at the ends, so "-s", "--s" and "S" all become "s".
                    // The inner dash of "print-encodings" is kept.
                    key = arg.Substring(0, index).Trim().Trim("-".ToCharArray()).ToLower();
                    // Values keep their case: file paths are case-sensitive on some file systems.
                    value = arg.Substring(index + 1).Trim();
                }
                else
                    key = arg.Trim().Trim("-".ToCharArray()).ToLower();

                switch (key)
                {
                    case "?":
                    case "h":
                    case "help":
                        // Flags such as help, verbose and print-encodings are set even when a
                        // value is attached, for example "-v:no".
                        options.IsNeedPrintUsage = true;
                        break;
                    case "s":
                    case "source":
                        options.Source = value;
                        break;
                    case "t":
                    case "target":
                        options.Target = value;
                        break;
                    case "l":
                    case "levels":
                        // A bare "-l" with no value keeps the previous setting instead of
                        // resetting it.
                        if (value == null)
                            break;
                        switch (value.ToLower())
                        {
                            case "tab":
                                options.LevelsDetection = TextSource.DetectLevelBy.TabCharacter;
                                break;
                            case "index":
                                options.LevelsDetection = TextSource.DetectLevelBy.Indexes;
                                break;
                            case "none":
                                options.LevelsDetection = TextSource.DetectLevelBy.None;
                                break;
                            default:
                                // Any unrecognised level name, including "auto", falls back to
                                // automatic detection rather than being reported.
                                options.LevelsDetection = TextSource.DetectLevelBy.Auto;
                                break;
                        }
                        break;
                    case "v":
                    case "verbose":
                        options.Verbose = true;
                        break;
                    case "e":
                    case "encoding":
                        options.Encoding = value;
                        break;
                    case "print-encodings":
                        options.PrintEncodings = true;
                        break;
                }
            }
            return options;
        }

        /// <summary>
        /// The order of checks matters. A request to print encodings wins over everything, even
        /// help and a missing source, and leaves the paths unresolved. Help returns false with no
        /// error message.
        /// </summary>
        internal bool Validate()
        {
            try
            {
                if (PrintEncodings)
                    return true;

                if(IsNeedPrintUsage)
                    return false;

                if (args.Length == 0)
                {
                    IsNeedPrintUsage = true;
                    return false;
                }

                // Check source
                if (string.IsNullOrEmpty(Source))
                    throw new InvalidOptionException("Error: You do not specify source file (-s[ource]:\"source file path\"");

                // From here on, the error messages and Main see the absolute path.
                Source = PlatformUtils.GetFullPath(Source);

                if (!File.Exists(Source))
                    throw new FileNotFoundException(string.Format("Error: Source file {0} not found.", Source));

                // Check target
                if (string.IsNullOrEmpty(Target))
                    Target = Source + ".xml";

                // A missing target defaults to the source path plus ".xml", so "a.pdf" becomes
                // "a.pdf.xml".
                Target = PlatformUtils.GetFullPath(Target);

                // Bookmarks are written into an existing document, so a document-format target
                // must already exist. A missing text or XML target is simply created later.
                if (SourceFormat.IsDocumentFormat(Target) && !File.Exists(Target))
                    throw new FileNotFoundException(string.Format("Error: Target document {0} not found.", Target));

                return true;
            }
            catch (InvalidOptionException ex) {
                // Only option errors ask for the usage text. Missing files report the error alone.
                IsNeedPrintUsage = true;
                TraceOutput.Error(Verbose ? ex.ToString() : ex.Message);
                return false;
            }
            catch (Exception ex) {
                TraceOutput.Error(Verbose ? ex.ToString() : ex.Message);
                return false;
            }
        }

        class InvalidOptionException : Exception
        {
            public InvalidOptionException(string message)
                : base(message)
            { }
        }
    }
}
