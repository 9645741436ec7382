/*
 * Sends the items of SendDataList in order, one per match. Match first waits for StartEvent if
 * there is one, which yields item 0. After that each StepEvent match advances mCurrent. The run
 * ends when StopEvent matches or, without IsLoop, once the last item has gone out. A caller learns
 * from Match that an item is due and then fetches it with GetSendData, so the two calls must come
 * in that order. mIsBegin and mCurrent carry the run's progress from one call to the next.
 */
using System;
using ZigBeeOp.Data;
using System.Xml.Serialization;

namespace ZigBeeOp.Data
{
    public class GroupRule:BaseRule
    {
        public string Name;
        public Event StartEvent;
        public Event StepEvent;
        public Event StopEvent;
        public BaseList SendDataList = new BaseList();
        public int StartDelayTime;
        public int StepDelayTime;
        public int StopDelayTime;
        public bool IsLoop;
        public bool IsSetStopEvent;

        // -1 marks no current item, so the first step, without a StartEvent, sends item 0.
        private int mCurrent = -1;
        private bool mIsBegin;
        /// <summary>
        /// Backs isStartDelay, isStepDelay and isStopDelay at indexes 0, 1 and 2.
        /// </summary>
        private bool[] mIsDelay = new bool[3];


        private const string tagIsValid = "IsValid";
        private const string tagName = "Name";
        private const string tagStartEvent = "StartEvent";
        private const string tagStepEvent = "StepEvent";
        private const string tagStopEvent = "StopEvent";
        private const string tagEvent = "Event";
        private const string tagEventPara = "EventPara";
        private const string tagDelayTime = "DelayTime";
        private const string tagSendDataCollection = "SendDataCollection";
        private const string tagSendData = "SendData";
        private const string tagIsLoop = "IsLoop";


        public GroupRule()
        {

        }

        public GroupRule(string name)
        {
            Name = name;
        }

        public override BaseData Copy()
        {
            throw new NotImplementedException();
        }

        public override string[] GetItemStrings()
        {
            // Four columns in the order of BaseRule.GetHeaderStrings; a valid rule shows a single
            // space in the first one.
            return new string[4] { IsValid ? " " : "", RuleName, "Group", GetShowString() };
        }

        public override BaseRule Edit()
        {
            throw new System.NotImplementedException();
        }

        public override BaseRule Clone()
        {
            BaseRule rule = new GroupRule();
            return rule;
        }
        public override  bool  Match(AutoSendMessage msg)
        {
           bool ret = false;
           // An empty list never matches, and no event is evaluated.
           if (SendDataList.IsEmpty())
           {
               return ret;
           }
           // Without a StartEvent this branch is never taken, and the rule runs on steps alone,
           // beginning at item 0 after the first StepEvent match.
           if (!mIsBegin && StartEvent != null)
           {
               ret = StartEvent.Match(msg);
               mIsBegin = ret;
               if(mIsBegin)
               {
                   mCurrent = 0;
               }
           }
           else
           {
               bool isEnd = false;
               if (StopEvent != null)
               {
                   isEnd = StopEvent.Match(msg);
               }
               // The end is noticed on the call after the last item went out: with three items and
               // no loop, the call with mCurrent at 2 ends the run and returns false. A StopEvent
               // is still evaluated first, so it consumes whatever it matches on the message.
               if ((mCurrent == SendDataList.GetItemCount() - 1) && (!IsLoop))
               {
                   isEnd = true;
               }
               // After the run ends, a rule with a StartEvent waits for it again, and a rule
               // without one restarts at item 0 on the next step match.
               if (isEnd)
               {
                   mIsBegin = false;
                   mCurrent = -1;
               }
               if (!isEnd)
               {
                   ret = MatchStep(msg);
               }
           }

           return ret;
        }

        /// <summary>
        /// Without a StepEvent this never matches, so at most item 0 from StartEvent is sent. The
        /// step event is reset after each match so a timed step can fire again for the next item.
        /// mCurrent wraps from the last index back to 0, which happens only with IsLoop, because
        /// the end check runs first.
        /// </summary>
        private bool MatchStep(AutoSendMessage msg)
        {
            bool ret = false;
            if (StepEvent != null)
            {
                ret = StepEvent.Match(msg);
                if (ret)
                {
                    StepEvent.Reset();
                    mCurrent++;
                    if (mCurrent == SendDataList.GetItemCount())
                    {
                        mCurrent = 0;
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Only meaningful right after Match returned true, when mCurrent points at an item. Item 0
        /// takes StartDelayTime, also when a loop wraps back to it, and every other item takes
        /// StepDelayTime.
        /// </summary>
        public override ST_SendData GetSendData()
        {
            int delay = 0;
            if (mCurrent == 0)
            {
                delay = StartDelayTime;
            }
            else
            {
                delay = StepDelayTime;
            }

            CommonData cmdData = (CommonData)(SendDataList.GetItem(mCurrent));
            ST_SendData st = new ST_SendData(cmdData, delay);
            return st;
        }

        public BaseList DataList
        {
            get
            {
                return SendDataList;
            }
            set
            {
                SendDataList = value;
            }
        }

        public bool isStartDelay
        {
            get
            {
                return mIsDelay[0];
            }
            set
            {
                mIsDelay[0] = value;
            }
        }

        public bool isStepDelay
        {
            get
            {
                return mIsDelay[1];
            }
            set
            {
                mIsDelay[1] = value;
            }
        }
        public bool isStopDelay
        {
            get
            {
                return mIsDelay[2];
            }
            set
            {
                mIsDelay[2] = value;
            }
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
            ret = "Items Count:" + SendDataList.GetItemCount().ToString();
            return ret;
        }

        /// <summary>
        /// Clears the started flag and the current item and rearms all three events, so a new run
        /// begins at item 0 with or without a StartEvent.
        /// </summary>
        public override void Reset()
        {
            mIsBegin = false;
            mCurrent = -1;
            if (StartEvent != null)
            {
                StartEvent.Reset();
            }
            if (StopEvent != null)
            {
                StopEvent.Reset();
            }
            if (StepEvent != null)
            {
                StepEvent.Reset();
            }
        }
    }
}
