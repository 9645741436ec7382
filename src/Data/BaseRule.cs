/*
 * Abstract base for auto-send rules: a subclass decides in Match whether an AutoSendMessage should
 * trigger a send, supplies the payload and delay through GetSendData, and rearms itself in Reset.
 * The static members describe the four list columns used to show rules.
 */
using System;
using ZigBeeOp;
using ZigBeeOp.Data;

namespace ZigBeeOp.Data
{
    public abstract class BaseRule : BaseData
    {
        public bool IsValid;
        public BaseRule()
        {

        }

        public abstract string RuleName
        {
            get;
            set;
        }

        public bool IsRuleValid
        {
            get
            {
                return IsValid;
            }
            set
            {
                IsValid = value;
            }
        }

        //编辑规则
        public abstract BaseRule Edit();

        public abstract BaseRule Clone();

        //规则匹配函数
        public abstract bool Match(AutoSendMessage msg);

        //重置，准备下一次匹配
        public virtual void Reset()
        {
            return;
        }
        
        /// <summary>
        /// The four headers pair by position with the four widths below and with the four strings
        /// from each rule's GetItemStrings.
        /// </summary>
        public static string[] GetHeaderStrings()
        {
            return new string[4] { "Valid", "Name", "Type", "Comment" };
        }

        public static int[] GetDefaultColumnWidths()
        {
            return new int[4] { 70, 100, 100, 400 };
        }

        public abstract ST_SendData GetSendData();
 
        public abstract string GetShowString(); 
    }
}
