/*
 * Sends one fixed payload, theSendData, when TriggerEvent matches. Unless IsAlways is set, only
 * the first match after construction or Reset counts, which mMatchedTimes tracks. GetSendData then
 * hands out the payload with DelayTime.
 */
using System;
using ZigBeeOp.Data;
using System.Xml.Serialization;

namespace ZigBeeOp.Data
{
    public class SingleRule:BaseRule
    {
        public string Name;
        public Event TriggerEvent;
        public bool IsAlways;
        public CommonData theSendData;
        public CommonData theSpecData;
        public bool IsDelay;
        public int DelayTime;
        private int mMatchedTimes;

        private const string tagIsValid = "IsValid";
        private const string tagName = "Name";
        private const string tagEvent = "Event";
        private const string tagEventPara = "EventPara";
        private const string tagSendData = "SendData";
        private const string tagDelayTime = "DelayTime";
        private const string tagAlways = "Always";



        public SingleRule()
        {
            Name = "";
            IsAlways = false;
            theSendData = new CommonData();
            IsDelay = false;
            DelayTime = 0;
        }

        public SingleRule(string name)
        {
            Name = name;
            IsAlways = false;
            theSendData = new CommonData();
            IsDelay = false;
            DelayTime = 0;
        }

        /// <summary>
        /// Carries over the name, the flags and the delay, with the send data passed through
        /// CommonData.Copy.
        /// </summary>
        public override BaseData Copy()
        {
            SingleRule st = new SingleRule();
            st.Name = Name;
            st.IsAlways = IsAlways;
            st.theSendData = (CommonData)theSendData.Copy();
            st.IsDelay = IsDelay;
            st.DelayTime = DelayTime;
            return st;
        }


        public override BaseRule Edit()
        {
            throw new System.NotImplementedException();
        }


        public override BaseRule Clone()
        {
            BaseRule rule = new SingleRule();
            return rule;
        }

        public override void Reset()
        {
            if (TriggerEvent != null)
            {
                TriggerEvent.Reset();
            }
            mMatchedTimes = 0;
        }
        
        public override  bool  Match(AutoSendMessage msg)
        {
            bool ret = false;
            // Once a one-shot rule has matched, it returns false without evaluating its trigger,
            // so the trigger no longer consumes received data or actions on the message.
            if (!IsAlways)
            {
                if (mMatchedTimes != 0)
                {
                    return ret;
                }
            }
            // A null TriggerEvent never matches.
            if (TriggerEvent != null)
            {
                ret = TriggerEvent.Match(msg);
                if(ret)
                {
                    // Rearming after each match lets a time trigger fire again when IsAlways is
                    // set.
                    TriggerEvent.Reset();
                }
            }
            if (ret)
            {
                mMatchedTimes++;
            }
            return ret;
        }

        public override ST_SendData GetSendData()
        {
            // The payload and DelayTime are the same on every call; nothing here depends on which
            // match fired.
            ST_SendData stSendData = new ST_SendData(theSendData, DelayTime);
            return stSendData;
        }

        public override string RuleName
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        public override string GetShowString()
        {
            string ret;
            // Without a trigger the rule shows nothing. Otherwise it shows the trigger text, a
            // bar, then the payload's format and its view string in quotes.
            if (TriggerEvent == null)
            {
                return "";
            }

            ret = TriggerEvent.GetShowString() + " | ";
            ret += (theSendData.Format.ToString() + " \"" + theSendData.GetViewString() + "\"");
            return ret;
        }

        public override string[] GetItemStrings()
        {
            return new string[4] {IsValid?" ":"", RuleName, "Single", GetShowString() };
        } 
    }
}
