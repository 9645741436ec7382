/*
 * Runs CommOpCore's auto send against a socket that plays the module. Each test adds its rules to
 * core.RuleDataList and starts auto send. It then sends bytes from the module side and checks
 * which bytes come back, in what order, or that none come within a waiting window. Stop ends auto
 * send before it closes the link and the module socket.
 */
using System;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// Rules run by CommOpCore's auto send against a module played by a socket.
    /// </summary>
    public class AutoSendTests
    {
        /// <summary>
        /// Builds an enabled single rule that answers with the given hex bytes. With isAlways false
        /// the rule fires only once.
        /// </summary>
        static SingleRule Rule(IEvent trigger, string answer, bool isAlways)
        {
            SingleRule rule = new SingleRule("rule");
            rule.IsValid = true;
            rule.IsAlways = isAlways;
            rule.TriggerEvent = new Event(trigger);
            rule.theSendData = TestUtil.Hex(answer);
            return rule;
        }

        /// <summary>
        /// Carries a duration as the time of day after midnight, in the DateTime form that
        /// OnTimeEvent takes here.
        /// </summary>
        static DateTime Span(int milliseconds)
        {
            return DateTime.Today.AddMilliseconds(milliseconds);
        }

        /// <summary>
        /// Starts auto send with the rules and returns the module's end of the link.
        /// </summary>
        static Socket Start(CommOpCore core, params BaseRule[] rules)
        {
            Socket module = TestUtil.OpenToModule(core);
            foreach (BaseRule rule in rules)
            {
                core.RuleDataList.AppendItem(rule);
            }
            core.StartAutoSend();
            return module;
        }

        static void Stop(CommOpCore core, Socket module)
        {
            core.StopAutoSend();
            core.Close();
            module.Close();
        }

        /// <summary>
        /// Proves only that nothing arrived within 400 ms: a later answer would not be seen.
        /// </summary>
        static void AssertNothingMore(Socket module)
        {
            Thread.Sleep(400);
            Assert.Equal(0, module.Available);
        }

        [Fact]
        public void DelayedSendIsKeptWhileALaterRuleSends()
        {
            CommOpCore core = new CommOpCore();
            // The delay is set before auto send starts, which can match Begin at once.
            SingleRule delayed = Rule(new OnActionEvent(emActionEventType.ActionBegin), "A1", false);
            // A1 is due 800 ms after Begin, while B1 goes out 100 ms after start. So B1 must come
            // first, and a pending delayed send must not be lost when another rule sends.
            delayed.DelayTime = 800;
            Socket module = Start(core, delayed,
                Rule(new OnTimeEvent(emTimeEventType.TimeStart, Span(100)), "B1", false));
            DateTime start = DateTime.Now;
            Assert.Equal(new byte[] { 0xB1 }, TestUtil.Receive(module, 1));
            Assert.Equal(new byte[] { 0xA1 }, TestUtil.Receive(module, 1));
            // The start time is taken only after Start returns, so the check allows 700 ms instead
            // of the full 800.
            Assert.True(DateTime.Now - start >= TimeSpan.FromMilliseconds(700));
            Stop(core, module);
        }

        [Fact]
        public void ReceiveRulesMatchSpecDataAndFixedLength()
        {
            CommOpCore core = new CommOpCore();
            Socket module = Start(core,
                Rule(new OnRecvSpecData(TestUtil.Hex("01 02")), "5D", true),
                Rule(new OnRecvFixLength(3), "F3", true));
            // 09 matches neither rule. The sleep keeps it in its own block, so it cannot join 01
            // 02 into three bytes that the fixed-length rule would take.
            module.Send(new byte[] { 0x09 });
            Thread.Sleep(150);
            module.Send(new byte[] { 0x01, 0x02 });
            Assert.Equal(new byte[] { 0x5D }, TestUtil.Receive(module, 1));
            // Three bytes match OnRecvFixLength(3) but not the 01 02 pattern, so only F3 answers.
            // AssertNothingMore confirms that no 5D follows.
            module.Send(new byte[] { 0x07, 0x08, 0x09 });
            Assert.Equal(new byte[] { 0xF3 }, TestUtil.Receive(module, 1));
            AssertNothingMore(module);
            Stop(core, module);
        }

        [Fact]
        public void RuleThatIsNotAlwaysFiresOnce()
        {
            CommOpCore core = new CommOpCore();
            Socket module = Start(core, Rule(new OnRecvAnything(), "AA", false));
            module.Send(new byte[] { 0x01 });
            Assert.Equal(new byte[] { 0xAA }, TestUtil.Receive(module, 1));
            // The rule has fired once and isAlways is false, so this byte gets no answer.
            module.Send(new byte[] { 0x02 });
            AssertNothingMore(module);
            Stop(core, module);
        }

        /// <summary>
        /// A group that starts on Begin and steps 50 ms after each send ends, through the three
        /// one-byte items 01, 02 and 03.
        /// </summary>
        static GroupRule Group(bool isLoop)
        {
            GroupRule rule = new GroupRule("group");
            rule.IsValid = true;
            rule.IsLoop = isLoop;
            rule.StartEvent = new Event(new OnActionEvent(emActionEventType.ActionBegin));
            rule.StepEvent = new Event(new OnTimeEvent(emTimeEventType.TimeLastSendEnd, Span(50)));
            rule.SendDataList.AppendItem(TestUtil.Hex("01"));
            rule.SendDataList.AppendItem(TestUtil.Hex("02"));
            rule.SendDataList.AppendItem(TestUtil.Hex("03"));
            return rule;
        }

        [Fact]
        public void GroupRuleStepsThroughItemsOnceOrInALoop()
        {
            CommOpCore core = new CommOpCore();
            Socket module = Start(core, Group(false));
            // Without looping, the group stops after the last item.
            Assert.Equal(new byte[] { 1, 2, 3 }, TestUtil.Receive(module, 3));
            AssertNothingMore(module);
            Stop(core, module);

            core = new CommOpCore();
            module = Start(core, Group(true));
            // With looping, the group wraps from item 3 back to item 1. Five bytes are enough to
            // see the wrap.
            Assert.Equal(new byte[] { 1, 2, 3, 1, 2 }, TestUtil.Receive(module, 5));
            Stop(core, module);

            // Without a StartEvent the first step hit sends item 0.
            GroupRule noStart = Group(false);
            noStart.StartEvent = null;
            // Begin happens only once, so the step runs once and only item 0 is sent.
            noStart.StepEvent = new Event(new OnActionEvent(emActionEventType.ActionBegin));
            core = new CommOpCore();
            module = Start(core, noStart);
            Assert.Equal(new byte[] { 1 }, TestUtil.Receive(module, 1));
            AssertNothingMore(module);
            Stop(core, module);
        }

        [Fact]
        public void PauseDropsReceivedDataAndStopEndsBothThreads()
        {
            CommOpCore core = new CommOpCore();
            Socket module = Start(core, Rule(new OnRecvAnything(), "AA", true));
            // 01 arrives while auto send is paused and gets no answer. StartAutoSend then resumes,
            // and 02 gets one answer.
            core.PauseAutoSend();
            module.Send(new byte[] { 0x01 });
            AssertNothingMore(module);
            core.StartAutoSend();
            module.Send(new byte[] { 0x02 });
            Assert.Equal(new byte[] { 0xAA }, TestUtil.Receive(module, 1));

            core.StopAutoSend();
            // Reads the private thread fields by reflection: after StopAutoSend, both the rule
            // thread and the send thread must have ended.
            foreach (string name in new[] { "mAutoSendThread", "mSendDataThread" })
            {
                Thread thread = (Thread)typeof(CommOpCore).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(core);
                Assert.False(thread.IsAlive);
            }
            module.Send(new byte[] { 0x03 });
            AssertNothingMore(module);
            core.Close();
            module.Close();
        }

        [Fact]
        public void AutoSendStartsAgainAfterTheLinkIsOpenedAgain()
        {
            CommOpCore core = new CommOpCore();
            Socket first = Start(core, Rule(new OnRecvAnything(), "AA", true));
            // Opens the link again to a new module socket while the rule stays in the list. The
            // next StartAutoSend must answer on the new link.
            Socket module = TestUtil.OpenToModule(core);
            first.Close();
            core.StartAutoSend();
            module.Send(new byte[] { 0x01 });
            Assert.Equal(new byte[] { 0xAA }, TestUtil.Receive(module, 1));
            Stop(core, module);
        }
    }
}
