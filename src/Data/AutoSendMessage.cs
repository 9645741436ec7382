using System;

namespace ZigBeeOp.Data
{
    public enum emPlayStatus
    {
        stop,
        running,
        pause
    }

    public enum emActionEventType
    {
        ActionNone,
        ActionBegin,
        ActionPause,
        ActionResume,
        ActionStop
    }

    public enum emTimeEventType
    {
        TimeAbsolute,
        TimeStart,
        TimeLastSendBegin,
        TimeLastSendEnd,
        TimeLastReceiveBegin,
        TimeLastReceiveEnd
    }

    /// <summary>
    /// Saved with OnRecvEvent; nothing reads it yet.
    /// </summary>
    public enum emRecvEventType
    {
        RecvNone
    }

    /// <summary>
    /// What one auto-send cycle offers the rules. A class, so an event that takes the received
    /// data or the action clears it for the events tested after it on the same message.
    /// </summary>
    public class AutoSendMessage
    {
        public DateTime Current;
        public TimeInfo TimeInfo;
        public emActionEventType Action;
        public bool IsPaused;
        public bool HasReceiveData;
        public CommonData data;
    }
}
