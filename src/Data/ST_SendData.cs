/*
 * Pairs a CommonData item with the time it becomes due, taken as the current time plus a delay in
 * milliseconds; a negative delay gives a time already past.
 */
using System;

namespace ZigBeeOp.Data
{
    public struct ST_SendData
    {
        public DateTime time;
        public CommonData data;
        
        public ST_SendData(CommonData _data, int Delay)
        {
            data = _data;
            time = DateTime.Now;
            time = time.AddMilliseconds(Delay);
        }
        
        public ST_SendData(ST_SendData send)
        {
            time = send.time;
            data = send.data;
        }
    }
}
