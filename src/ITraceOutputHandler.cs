/*
 * Receives each message that TraceOutput sends, together with its event type.
 */
using System.Diagnostics;

namespace HandyOutliner
{
    public interface ITraceOutputHandler
    {
        void TraceEvent(TraceEventType eventType, string message);
    }
}
