/*
 * Builds a Configuration holding one of each stored part, then checks storage through real files
 * in a fresh temporary folder. It covers round trips of Configuration, CopFile, BaseList send
 * lists and recent links, comparing loaded items by their display strings. It also checks that
 * failed loads leave objects unchanged, that the send-list file format follows the extension, how
 * list moves behave at the ends, and the limit and order of recent links.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZigBeeOp.Data;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// Configuration, CopFile, send lists and recent links on real files in a temporary folder.
    /// </summary>
    public class StorageTests
    {
        /// <summary>
        /// Sample builds the stored parts checked after loading. They are a server link on port
        /// 4321 and a single rule fired after the last receive end. A group rule started on resume,
        /// one send item, CR and XOR options, Dec view, a sent-text colour, the link in recent
        /// links and an STX symbol on code 2 complete the set.
        /// </summary>
        static Configuration Sample()
        {
            Configuration cfg = new Configuration();
            TcpServerData link = new TcpServerData();
            link.LinkName = "server";
            link.Port = 4321;
            cfg.QuickLink = link;
            SingleRule single = new SingleRule("single");
            // DateTime.Today plus two seconds stores a time of day of 00:00:02, which appears as
            // "Value 00:00:02.000" after loading.
            single.TriggerEvent = new Event(new OnTimeEvent(emTimeEventType.TimeLastReceiveEnd, DateTime.Today.AddSeconds(2)));
            single.theSendData = TestUtil.Hex("0A 0B");
            cfg.RuleDataList.AppendItem(single);
            GroupRule group = new GroupRule("group");
            group.StartEvent = new Event(new OnActionEvent(emActionEventType.ActionResume));
            group.SendDataList.AppendItem(TestUtil.Hex("0C"));
            cfg.RuleDataList.AppendItem(group);
            cfg.SendDataList.AppendItem(TestUtil.Hex("01 02 03"));
            cfg.Options.IsAddCR = true;
            cfg.Options.CheckSumMethod = ByteLib.emCheckSumMethod.XOR;
            cfg.ViewStatus.ViewFormat = emViewFormat.Dec;
            cfg.LogWindowOptions.ColorForSentText = Color.Green;
            cfg.QuickLinkListData.AddData(link);
            ST_Symbol symbol = new ST_Symbol();
            symbol.UseSymbol = true;
            symbol.Symbol = "STX";
            cfg.SymbolList.AppendItem(new AsciiData(2, symbol));
            return cfg;
        }

        [Fact]
        public void ConfigurationRoundTripsThroughItsFile()
        {
            string file = Path.Combine(TestUtil.TempDir(), "zb.cfg");
            Assert.True(Sample().Save(file));
            Configuration cfg = new Configuration();
            Assert.True(cfg.Load(file));

            Assert.Equal(4321, ((TcpServerData)cfg.QuickLink).Port);
            SingleRule single = (SingleRule)cfg.RuleDataList.GetItem(0);
            Assert.Equal("Time From Receive End : Value 00:00:02.000 | Hex \"0A 0B\"", single.GetShowString());
            GroupRule group = (GroupRule)cfg.RuleDataList.GetItem(1);
            Assert.Equal("Action : Resume", group.StartEvent.GetShowString());
            Assert.Equal("0C", ((CommonData)group.SendDataList.GetItem(0)).GetViewString());
            Assert.Equal("01 02 03", ((CommonData)cfg.SendDataList.GetItem(0)).GetHexString());
            Assert.True(cfg.Options.IsAddCR);
            Assert.Equal(ByteLib.emCheckSumMethod.XOR, cfg.Options.CheckSumMethod);
            Assert.Equal(emViewFormat.Dec, cfg.ViewStatus.ViewFormat);
            // Colours are compared by ARGB value because a Color rebuilt from a file does not
            // equal the named Color.Green under Color equality.
            Assert.Equal(Color.Green.ToArgb(), cfg.LogWindowOptions.ColorForSentText.ToArgb());
            Assert.Equal("server | 4321", ((LinkData)cfg.QuickLinkListData.LinkListData[0]).GetCommentString());
            // Item string 3 of an AsciiData entry holds its symbol text.
            Assert.Equal("STX", ((AsciiData)cfg.SymbolList.GetItem(0)).GetItemStrings()[3]);
        }

        [Fact]
        public void MissingOrBrokenFilesLeaveTheObjectAsItWas()
        {
            string dir = TestUtil.TempDir();
            string broken = Path.Combine(dir, "broken.cfg");
            // The file is cut off mid-element and holds a non-boolean IsAddCR, so it cannot load.
            File.WriteAllText(broken, "<Configuration><Options><IsAddCR>maybe");
            Configuration cfg = Sample();
            // The CopFile is built from the same configuration and list. Each object must return
            // false for both the missing file and the broken one.
            CopFile cop = new CopFile(cfg, cfg.SendDataList);
            foreach (string file in new[] { Path.Combine(dir, "missing.cfg"), broken })
            {
                Assert.False(cfg.Load(file));
                Assert.False(cop.Load(file));
            }
            // The Sample values survive both failed loads: IsAddCR is true, two rules remain, and
            // the CopFile's view format is still Dec.
            Assert.True(cfg.Options.IsAddCR);
            Assert.Equal(2, cfg.RuleDataList.GetItemCount());
            Assert.Equal(emViewFormat.Dec, cop.ViewStatus.ViewFormat);
        }

        [Fact]
        public void CopFileRoundTripsItsSendList()
        {
            string file = Path.Combine(TestUtil.TempDir(), "list.cop");
            BaseList list = new BaseList();
            list.AppendItem(TestUtil.Hex("7E 00"));
            Assert.True(new CopFile(Sample(), list).Save(file));
            // A CopFile made without arguments takes everything from the file: the send list, the
            // quick link and the options.
            CopFile cop = new CopFile();
            Assert.True(cop.Load(file));
            Assert.Equal("7E 00", ((CommonData)cop.SendDataList.GetItem(0)).GetHexString());
            Assert.Equal(4321, ((TcpServerData)cop.QuickLink).Port);
            Assert.True(cop.Options.IsAddCR);
        }

        [Fact]
        public void SendListsLoadOneItemALineAndSave()
        {
            string dir = TestUtil.TempDir();
            BaseList list = new BaseList();
            // A .hex file gives one item per line, so its second line "FF" becomes the single byte
            // 0xFF.
            File.WriteAllLines(Path.Combine(dir, "a.hex"), new[] { "01 02", "FF" });
            Assert.True(list.LoadFromFile(Path.Combine(dir, "a.hex")));
            Assert.Equal(new byte[] { 0xFF }, ((CommonData)list.GetItem(1)).Content);
            File.WriteAllLines(Path.Combine(dir, "a.dec"), new[] { "65 66" });
            // Each load replaces the list rather than adding to it. After the 2-item .hex, 1-item
            // .dec and 3-line .txt files, the count is 3, not 6.
            Assert.True(list.LoadFromFile(Path.Combine(dir, "a.dec")));
            Assert.Equal(new byte[] { 65, 66 }, ((CommonData)list.GetItem(0)).Content);
            // The empty middle line still becomes its own item.
            File.WriteAllLines(Path.Combine(dir, "a.txt"), new[] { "hello", "", "end" });
            Assert.True(list.LoadFromFile(Path.Combine(dir, "a.txt")));
            Assert.Equal(3, list.GetItemCount());
            Assert.Equal("end", ((CommonData)list.GetItem(2)).GetTextString());

            string saved = Path.Combine(dir, "new.txt");
            // Saving as text writes one line per item and reproduces the three lines. A .hex
            // target is refused with false.
            Assert.True(list.SaveSendDataToTxtFile(saved));
            Assert.Equal(new[] { "hello", "", "end" }, File.ReadAllLines(saved));
            Assert.False(list.SaveSendDataToTxtFile(Path.Combine(dir, "new.hex")));

            // A .sds file stores each item with its Format, so the reloaded first item is still a
            // Text item showing "hello".
            string xml = Path.Combine(dir, "list.sds");
            Assert.True(list.SaveToFile(xml));
            BaseList loaded = new BaseList();
            Assert.True(loaded.LoadFromFile(xml));
            Assert.Equal("hello", ((CommonData)loaded.GetItem(0)).GetViewString());
            Assert.Equal(emViewFormat.Text, ((CommonData)loaded.GetItem(0)).Format);
        }

        [Fact]
        public void MoveUpAndDownStopAtTheEnds()
        {
            BaseList list = new BaseList();
            foreach (string name in new[] { "a", "b", "c" })
            {
                CommonData data = new CommonData();
                data.Name = name;
                list.AppendItem(data);
            }
            Func<string> order = () =>
            {
                string names = "";
                foreach (CommonData data in list.DataList)
                {
                    names += data.Name;
                }
                return names;
            };
            // MoveUp on the first item and MoveDown on the last do nothing. MoveUp(2) then swaps c
            // above b to give "acb", and MoveDown(0) swaps a below c to give "cab".
            list.MoveUp(0);
            list.MoveDown(2);
            Assert.Equal("abc", order());
            list.MoveUp(2);
            Assert.Equal("acb", order());
            list.MoveDown(0);
            Assert.Equal("cab", order());
        }

        [Fact]
        public void RecentLinksKeepTenNewestFirstWithoutRepeats()
        {
            QuickLinkListData recent = new QuickLinkListData();
            // After ports 1 to 12, only the ten newest are kept, newest first: 12 down to 3.
            for (int port = 1; port <= 12; port++)
            {
                TcpServerData link = new TcpServerData();
                link.Port = port;
                recent.AddData(link);
            }
            TcpServerData again = new TcpServerData();
            again.Port = 5;
            // A new object with port 5 matches the old port-5 entry by value. The old entry is
            // removed and the new one goes to the front, so the list stays at ten and port 3 is
            // not dropped.
            recent.AddData(again);
            Assert.Equal(10, recent.LinkListData.Count);
            Assert.Same(again, recent.LinkListData[0]);
            Assert.Equal(new[] { 5, 12, 11, 10, 9, 8, 7, 6, 4, 3 },
                Array.ConvertAll((TcpServerData[])recent.LinkListData.ToArray(typeof(TcpServerData)), l => l.Port));
        }
    }
}
