/*
 * Gives the program four severity helpers, each forwarding to TraceEvent, which calls the
 * registered handlers in the order they were added.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace HandyOutliner
{
    // Passes each message with its type to every handler in Handlers.
    public static class TraceOutput
    {
        /// <summary>
        /// Shared by the whole process; with no handlers added, messages go nowhere.
        /// </summary>
        public static readonly List<ITraceOutputHandler> Handlers = new List<ITraceOutputHandler>();

        public static void Info(string message)
        {
            TraceEvent(TraceEventType.Information, message);
        }

        public static void Warning(string message)
        {
            TraceEvent(TraceEventType.Warning, message);
        }

        public static void Error(string message)
        {
            TraceEvent(TraceEventType.Error, message);
        }

        public static void Verbose(string message)
        {
            TraceEvent(TraceEventType.Verbose, message);
        }

        static void TraceEvent(TraceEventType eventType, string message)
        {
            foreach (ITraceOutputHandler handler in Handlers)
                handler.TraceEvent(eventType, message);
        }
    }
}
