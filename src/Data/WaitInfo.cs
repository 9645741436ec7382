/*
 * Describes a wait as a count of time units plus an absolute target time, and converts the count
 * to milliseconds. A new instance waits one second, and its target time is its creation time.
 */
namespace ZigBeeOp.Data
{
    using System;

    public class WaitInfo
    {
        public int WaitPeriod = 1;
        public enumPeriodUnit WaitPeriodUnit = enumPeriodUnit.Second;
        public DateTime WaitToTime = DateTime.Now;

        public WaitInfo()
        {
        }

        public WaitInfo(WaitInfo info)
        {
            this.WaitPeriod = info.WaitPeriod;
            this.WaitPeriodUnit = info.WaitPeriodUnit;
            this.WaitToTime = info.WaitToTime;
        }

        public double WaitPeriodInMilliSeconds
        {
            get
            {
                long unit = 1L;
                // An unlisted unit keeps the factor 1, so its count is treated as milliseconds.
                switch (this.WaitPeriodUnit)
                {
                    case enumPeriodUnit.MilliSecond:
                        unit = 1L;
                        break;

                    case enumPeriodUnit.Second:
                        unit = 1000L;
                        break;

                    case enumPeriodUnit.Minute:
                        unit = 60000L;
                        break;

                    case enumPeriodUnit.Hour:
                        unit = 3600000L;
                        break;
                }
                // The product is formed in long before becoming double, so it cannot overflow int:
                // WaitPeriod 3 with Minute gives 3 × 60000 = 180000.
                return unit * this.WaitPeriod;
            }
        }

        public enum enumPeriodUnit
        {
            MilliSecond,
            Second,
            Minute,
            Hour
        }
    }
}
