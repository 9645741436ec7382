/*
 * Trigger conditions that rules test against an AutoSendMessage. Event wraps one IEvent so it can
 * be stored as XML, and it forwards Match, Reset and GetShowString to it. The receive events react
 * to msg.HasReceiveData, matching any data, a fixed length or exact bytes. OnActionEvent reacts to
 * msg.Action, and OnTimeEvent compares a time span with Time. Receive and action events clear the
 * flag or action they matched, while OnTimeEvent keeps its own state and fires once until Reset.
 */
using System;
using System.Linq;
using System.Xml.Serialization;

namespace ZigBeeOp.Data
{
    //单个事件,分解为 两个事件
    //1.被事件，还有 时间事件
    //2.发送动作事件，要么 进入、要么 暂停、要么 继续、要么 退出

    public abstract class IEvent
    {
        /// <summary>
        /// Implementations consume what they match on the message, so a later Match on the same
        /// message no longer sees it.
        /// </summary>
        public abstract bool Match(AutoSendMessage msg);
        public string GetEventName()
        {
            return this.GetType().Name;
        }

        public abstract string GetShowString();

        public virtual void Reset()
        {

        }

        public const string tagEvent = "Event";
        public const string tagEventPara = "EventPara";
    }

    public class Event
    {
        /// <summary>
        /// Lists each concrete IEvent type so that XmlSerializer can write and read this
        /// polymorphic field; any new event type needs its own attribute here.
        /// </summary>
        [XmlElement(Type = typeof(ZigBeeOp.Data.OnRecvAnything))]
        [XmlElement(Type = typeof(ZigBeeOp.Data.OnRecvSpecData))]
        [XmlElement(Type = typeof(ZigBeeOp.Data.OnTimeEvent))]
        [XmlElement(Type = typeof(ZigBeeOp.Data.OnRecvFixLength))]
        [XmlElement(Type = typeof(ZigBeeOp.Data.OnActionEvent))]
        public IEvent EventObj;

        /// <summary>
        /// Parameterless constructor for XmlSerializer. EventObj stays null, and the other members
        /// throw NullReferenceException until it is set.
        /// </summary>
        public Event()
        {
            EventObj = null;
        }

        public Event(IEvent evt)
        {
            EventObj = evt;
        }

        public string GetEventName()
        {
            return EventObj.GetType().Name;
        }

        public bool Match(AutoSendMessage msg)
        {
            return EventObj.Match(msg);
        }

        public void Reset()
        {
            EventObj.Reset();
        }

        public string GetShowString()
        {
            return EventObj.GetShowString();
        }
    }

    public abstract class OnRecvEvent : IEvent
    {
        public emRecvEventType EventType;
    }

    public class OnRecvAnything : OnRecvEvent
    {
        public OnRecvAnything()
        {

        }

        public override bool Match(AutoSendMessage msg)
        {
            bool ret = false;
            // Any received data matches, and the flag is cleared so the same data is not seen
            // twice.
            if (msg.HasReceiveData)
            {
                ret = true;
                msg.HasReceiveData = false;
            }
            return ret;
        }


        public override string GetShowString()
        {
            return "Receive Anything";
        }
    }
    
    public class OnRecvFixLength : OnRecvEvent
    {
        private const string tagLength = "Length";

        public int Length;
        public OnRecvFixLength()
        {

        }

        public OnRecvFixLength(int len)
        {
            Length = len;
        }

        public override bool Match(AutoSendMessage msg)
        {
            bool ret = false;
            // Matches only when the received data's Length equals Length exactly, for example
            // Length 4 with four received bytes. Data of any other length leaves HasReceiveData
            // set.
            if (msg.HasReceiveData && (msg.data.Length == Length))
            {
                ret = true;
                msg.HasReceiveData = false;
            }
            return ret;
        }

        public override string GetShowString()
        {
            return "Receive Fixed Length : " + Length.ToString();
        }
    }

    public class OnRecvSpecData : OnRecvEvent
    {
        private const string tagSpecData = "SpecData";
        
        public CommonData SpecData = new CommonData();

        public OnRecvSpecData()
        {

        }

        public OnRecvSpecData(CommonData data)
        {
            SpecData = data;
        }

        public override bool Match(AutoSendMessage msg)
        {
            bool ret = false;
            if (msg.HasReceiveData)
            {
                CommonData data = msg.data;

                // The reference test covers both contents being null or being the same array.
                // Otherwise both must be non-null and equal byte for byte in order, so {0x01,0x02}
                // matches {0x01,0x02} but not {0x02,0x01} or {0x01,0x02,0x03}.
                if (data.Content == SpecData.Content
                    || (data.Content != null && SpecData.Content != null && data.Content.SequenceEqual(SpecData.Content)))
                {
                    ret = true;
                }
            }

            if (ret)
            {
                msg.HasReceiveData = false;
            }
            return ret;
        }

         public override string GetShowString()
        {
            string Value = SpecData.GetViewString();
            return "Receive Spec Data : " + SpecData.Format.ToString() + "\"" + Value + "\"";
        }
    }

    public class OnActionEvent : IEvent
    {
        private const string tagEventType = "EventType";

        public emActionEventType EventType;
        public OnActionEvent()
        {

        }

        public OnActionEvent(emActionEventType type)
        {
            EventType = type;
        }

        public override bool Match(AutoSendMessage msg)
        {
            // On a match, Action is reset to ActionNone, so later Match calls see no action until
            // a new one is set.
            bool ret = (msg.Action == EventType);
            if (ret)
            {
                msg.Action = emActionEventType.ActionNone;
            }
            return ret;
        }

        public override string GetShowString()
        {
            string Value = "Action : ";
            // Any value not listed here leaves only the "Action : " prefix.
            switch (EventType)
            {
                case emActionEventType.ActionBegin:
                    Value += "Start";
                    break;
                case emActionEventType.ActionPause:
                    Value += "Pause";
                    break;
                case emActionEventType.ActionResume:
                    Value += "Resume";
                    break;
                case emActionEventType.ActionStop:
                    Value += "Stop";
                    break;
                case emActionEventType.ActionNone:
                    Value += "None";
                    break;
            }
            return Value;
        }
    }

    public class OnTimeEvent : IEvent
    {
        private const string tagEventType = "EventType";
        private const string tagTime = "Time";

        public emTimeEventType EventType;
        public DateTime Time;

        private enum MatchStatus
        {
            enum_MatchNone,
            enum_UnMatch,
            enum_Matched,
        }

        /// <summary>
        /// Starts at enum_MatchNone, the enum's first value, and moves forward only through
        /// MatchTime until Reset.
        /// </summary>
        private MatchStatus mOldMatchStatus;

        public OnTimeEvent()
        {
        }

        public OnTimeEvent(emTimeEventType type, DateTime time)
        {
            EventType = type;
            Time = time;
        }

        public override bool Match(AutoSendMessage msg)
        {
            // While paused, nothing is measured and the match state is left as it is.
            if (msg.IsPaused)
            {
                return false;
            }

            bool ret = false;
                        
            bool needCalc = true;
            TimeSpan timeSpan = TimeSpan.MinValue;
            bool valid = true;

            DateTime now = msg.Current;
            TimeInfo info = msg.TimeInfo;
            // TimeAbsolute compares the time of day of msg.Current. The other kinds compare the
            // time elapsed since a reference point in TimeInfo, and the last-send and last-receive
            // kinds are skipped while their reference is not valid.
            switch (EventType)
            {
                case emTimeEventType.TimeAbsolute:
                    timeSpan = now.TimeOfDay;
                    break;
                case emTimeEventType.TimeStart:
                    timeSpan = now - info.StartTime;
                    break;
                case emTimeEventType.TimeLastSendBegin:
                    timeSpan = now - info.LastSendBegin;
                    valid = info.LastSendBeginValid;
                    break;
                case emTimeEventType.TimeLastSendEnd:
                    timeSpan = now - info.LastSendEnd;
                    valid = info.LastSendEndValid;
                    break;
                case emTimeEventType.TimeLastReceiveBegin:
                    timeSpan = now - info.LastRecBegin;
                    valid = info.LastRecBeginValid;
                    break;
                case emTimeEventType.TimeLastReceiveEnd:
                    timeSpan = now - info.LastRecEnd;
                    valid = info.LastRecEndValid;
                    break;
                // An unknown kind never matches.
                default:
                    needCalc = false;
                    break;
            }
            if (needCalc)
            {
                if (valid)
                {
                    ret = MatchTime(timeSpan);
                }
            }

            return ret;
        }

        /// <summary>
        /// Fires on one call only. The observed span must first be seen below the target, which
        /// moves the state to enum_UnMatch, and then above it, which moves it to enum_Matched and
        /// returns true; every later call returns false until Reset. With a 5 s target, 3 s gives
        /// false, 6 s gives true and 7 s gives false. If the first span seen is already above the
        /// target, the state stays enum_MatchNone and the event never fires. A span equal to the
        /// target changes nothing.
        /// </summary>
        private bool MatchTime(TimeSpan timeSpan)
        {
            // Only the time-of-day part of Time is used; its date is ignored.
            TimeSpan currentTimespan = Time.TimeOfDay;

            if (mOldMatchStatus == MatchStatus.enum_Matched)
            {
                return false;
            }
            
            if ((timeSpan < currentTimespan))
            {
                if (mOldMatchStatus == MatchStatus.enum_MatchNone)
                {
                    mOldMatchStatus = MatchStatus.enum_UnMatch;
                }
            }
            else if (timeSpan > currentTimespan)
            {
                if (mOldMatchStatus == MatchStatus.enum_UnMatch)
                {
                    mOldMatchStatus = MatchStatus.enum_Matched;
                }
            }
            return mOldMatchStatus==MatchStatus.enum_Matched;
        }

        public override void Reset()
        {
            mOldMatchStatus = MatchStatus.enum_MatchNone;

        }

        /// <summary>
        /// The label names the reference point and the value is Time formatted by
        /// HelpFunction.TimeToStringLong; an unknown kind gives only the value part.
        /// </summary>
        public override string GetShowString()
        {
            string ret = "";
            switch (EventType)
            {
                case emTimeEventType.TimeAbsolute:
                    ret = "Time Absolute";
                    break;
                case emTimeEventType.TimeStart:
                    ret = "Time From Start";
                    break;
                case emTimeEventType.TimeLastSendBegin:
                    ret = "Time From Last Send Begin";
                    break;
                case emTimeEventType.TimeLastSendEnd:
                    ret = "Time From Last Send End";
                    break;
                case emTimeEventType.TimeLastReceiveBegin:
                    ret = "Time From Receive Begin";
                    break;
                case emTimeEventType.TimeLastReceiveEnd:
                    ret = "Time From Receive End";
                    break;                
            }

            ret += ( " : Value " + HelpFunction.TimeToStringLong(Time));
            return ret;
        }
    }
}
