/*
 * Runs the command-line tool. It parses and validates options, then either prints the encoding
 * list or copies the outline from the source file into the target file through an OutlineModel.
 * All console output goes through TraceOutput to a TraceHandler, whose verbosity comes from the
 * parsed options. Any exception is printed and ends the process with exit code -1.
 */
using System;
using System.Diagnostics;
using System.Text;
using HandyOutliner;
using HandyOutliner.IO;


namespace OutlineTool
{
    class Program
    {
        /// <summary>
        /// Static so that the text-reader callback HandleTextSourceOptions, which gets no options
        /// argument, can reach the parsed settings.
        /// </summary>
        static Options options;
        /// <summary>
        /// Used as a format string with {0} set to the version, so any literal brace added to this
        /// text must be doubled.
        /// </summary>
        const string Usage = @"OutlineTool {0} - Command-line utility for extracting and writing bookmarks

Usage: OutlineTool [options] -s[ource]:""bookmarks source"" -t[arget]:""target document""

Options: 

    -s[ource]:""bookmarks source"" - Bookmarks source file 
            Supported file formats: .pdf, .djvu, .djv, .txt, .xml, .dsed
            This argument is required
        
    -t[arget]:""target document"" - The document into which you want 
            to save the bookmarks.
            Supported file formats: .pdf, .djvu, .djv, .txt, .xml, .dsed
            This argument is optional 	           
            If this option is not specified, the bookmarks will be written 
            to the xml file ""bookmark file"".xml
                       
    -l[evels]:[tab|index|auto|none] - Levels detection.
            This argument is only used if a text file is specified 
            as source of bookmarks.
                        
            tab  -  Detect levels by tabs
            index - Detect levels by indexes
            auto -  Detect levels automatically (default) 
            none -  Do not detect levels   
    
    -e[encoding]:auto|encoding - Source text file encoding;
            This argument is optional and only used 
            if the text file is specified as source of bookmarks.
            
            auto - Autodetect text encoding (default)
            encoding - Text encoding name. See -print-encodings option
            
            If you have problems with text encoding, convert 
            your text files in utf-8
    
    -print-encodings: Print list of available text encodings
          
    -v[erbose] Show diagnostic messages  
    
Examples:    

    OutlineTool -s:bookmarks.txt -t:output.pdf    
    OutlineTool -v -l:tab -e:windows-1252 -s:bookmarks.txt -t:""output document.pdf""      
    OutlineTool -verbose -levels:index -encoding:utf-8 -source:bookmarks.txt -target:output.pdf";

        static void Main(string[] args)
        {
            try {
                Res.SetLanguage("en");
                // Registering the code-page provider before any encoding lookup lets names such as
                // "windows-1252" resolve through Encoding.GetEncoding.
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
                options = Options.Parse(args);
                // The handler is added only after parsing, because its Verbose flag comes from the
                // options.
                TraceOutput.Handlers.Add(new TraceHandler { Verbose = options.Verbose });

                if (!options.Validate())
                {
                    if (options.IsNeedPrintUsage)
                        PrintUsage();
                    // Invalid options end the process here with -1, so code below can rely on
                    // Source and Target being resolved.
                    Environment.Exit(-1);
                }

                if (options.PrintEncodings)
                {
                    PrintEncodings();
                    // Printing encodings returns before any file is read, so the process exits
                    // with code 0.
                    return;
                }

                // Check DjVuLibre
                if (SourceFormat.IsDjVuDocument(options.Source)
                    || SourceFormat.IsDjVuDocument(options.Target))
                {
                    // Runs when either side is DjVu, because the DjVu format can be used for
                    // reading as well as writing.
                    DjVuSource.CheckDjvuInstalled();
                }

                // Non-text sources get no extra read options.
                object[] readOptions = new object[] { };
                if (SourceFormat.IsFormatOf(options.Source, ".txt"))
                {
                    // Sets a static hook on TextSource, so it applies to every text read for the
                    // life of the process.
                    TextSource.OptionsHandler = HandleTextSourceOptions;
                    // "auto" leaves the reader's own detection; an unknown name throws and lands
                    // in the catch below.
                    if (!string.IsNullOrEmpty(options.Encoding)
                        && !options.Encoding.Equals("auto", StringComparison.OrdinalIgnoreCase))
                        readOptions = new object[] { Encoding.GetEncoding(options.Encoding) };
                }
                OutlineModel outline = new OutlineModel();
                OutlineSource.ReadFromFile(options.Source, outline, readOptions);
                TraceOutput.Info(Environment.NewLine);
                // Writes after the whole outline has been read into the model, so a read failure
                // leaves the target untouched.
                OutlineSource.WriteToFile(options.Target, outline);
            }
            catch (Exception ex) {
                // With verbose on, the full exception including the stack trace is shown;
                // otherwise only the message.
                TraceOutput.Error(options.Verbose ? ex.ToString() : ex.Message);
                Environment.Exit(-1);
            }
        }

        private static void PrintEncodings()
        {
            EncodingInfo[] encodings = Encoding.GetEncodings();

            // string.Compare is culture-sensitive, so the name order follows the current culture.
            Array.Sort<EncodingInfo>(encodings,
                delegate(EncodingInfo enc1, EncodingInfo enc2)
                {
                    return string.Compare(enc1.Name, enc2.Name);
                }
            );

            int nameLength = 0;
            int displayNameLength = 0;
            foreach (EncodingInfo enc in encodings)
            {
                nameLength = Math.Max(nameLength, enc.Name.Length);
                displayNameLength = Math.Max(displayNameLength, enc.DisplayName.Length);
            }

            // A row is 1 + nameLength + 5 + display-name length long. For example, with widths 12
            // and 30 the rule has 49 dashes, one more than the widest row of 48.
            int lineLength = nameLength + displayNameLength + 7;
            string line = new string('-', lineLength);
            Console.WriteLine(" List of encodings");
            Console.WriteLine(line);
            // " Name" padded to nameLength followed by three spaces puts the bar at column
            // nameLength+3, the same column as the " " + name + "  " prefix in the data rows.
            Console.WriteLine(" Name".PadRight(nameLength) + "   |  Display Name");
            Console.WriteLine(line);
            foreach (EncodingInfo enc in encodings)
            {
                string name = enc.Name.PadRight(nameLength);
                Console.WriteLine(" " + name + "  |  " + enc.DisplayName);
            }
            Console.WriteLine(line);
        }

        /// <summary>
        /// Overrides only the level-detection mode taken from the command line, leaves every other
        /// read setting and the statistic unchanged, and always returns true.
        /// </summary>
        private static bool HandleTextSourceOptions(ref TextSource.Statistic statistic, ref TextSource.ReadOptions opt)
        {
            opt.LevelsDetection = options.LevelsDetection;
            return true;
        }

        private static void PrintUsage()
        {
            Console.WriteLine(Program.Usage, "1.1.6.3");
        }
    }

    /// <summary>
    /// Sends every trace event to standard output. Warnings and errors get a prefix, verbose
    /// messages are dropped unless Verbose is set, and every other event type is printed as is.
    /// </summary>
    class TraceHandler : ITraceOutputHandler
    {
        public bool Verbose { get; set; }

        public void TraceEvent(TraceEventType eventType, string message)
        {
            switch (eventType)
            {
                case TraceEventType.Warning:
                    Console.WriteLine("Warning: " + message);
                    break;
                case TraceEventType.Error:
                    Console.WriteLine("Error: " + message);
                    break;
                case TraceEventType.Verbose:
                    if(Verbose)
                        Console.WriteLine(message);
                        break;
                default:
                    Console.WriteLine(message);
                    break;
            }
        }
    }
}
