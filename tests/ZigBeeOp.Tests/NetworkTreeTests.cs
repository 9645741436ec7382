/*
 * Checks three things. First, how ZigBeeNode.CreateNodeTree turns a flat array of ZigBeeInfo
 * reports into a tree rooted at a coordinator. Second, how a ZigBeeDeviceInfo_DB record recognises
 * and absorbs a report for the same device. Third, how ZigBeeFirmwareInfo maps a firmware version
 * string to a device type letter. Every report comes from the Info helper, which fixes SH, so
 * devices differ only by SL.
 */
using System;
using Xunit;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp.Tests
{
    /// <summary>
    /// The network tree built from device reports, device records and firmware device types.
    /// </summary>
    public class NetworkTreeTests
    {
        /// <summary>
        /// SL defaults to "1", so two reports built without an SL argument carry the same address.
        /// </summary>
        static ZigBeeInfo Info(string type, string my, string parent, string sl = "1")
        {
            ZigBeeInfo info = new ZigBeeInfo();
            info.DeviceType = type;
            info.MY = my;
            info.ParentNetworkAddress = parent;
            info.SH = "13A200";
            info.SL = sl;
            return info;
        }

        [Fact]
        public void TreeHangsReportsUnderTheirParents()
        {
            ZigBeeInfo end = Info("E", "0003", "0002");
            ZigBeeInfo router = Info("R", "0002", "0");
            ZigBeeInfo orphan = Info("E", "0009", "0007");
            // The end device comes before its router and the coordinator comes last, so the tree
            // must not depend on input order. The orphan's parent 0007 is absent, and
            // Assert.Single shows it is left out rather than hung under the root. The router's
            // parent is "0" while the coordinator's MY is "0000", and the test still expects the
            // router under the coordinator.
            ZigBeeNode root = ZigBeeNode.CreateNodeTree(new[] { end, orphan, router, Info("C", "0000", "FFFE") });
            Assert.Equal(ZigBeeNode.enumNodeType.Coordinator, root.Type);
            Assert.Single(root.Child);
            Assert.Same(router, root.Child[0].Information);
            Assert.Same(end, root.Child[0].Child[0].Information);
            Assert.Equal(ZigBeeNode.enumNodeType.EndDevice, root.Child[0].Child[0].Type);
        }

        [Fact]
        public void TreeWithoutCoordinatorGetsAMadeUpRoot()
        {
            // With no "C" report, the tree gets a root whose MY is "0000", and the router hangs
            // under it. An empty array yields null instead of a root.
            ZigBeeNode root = ZigBeeNode.CreateNodeTree(new[] { Info("R", "0005", "0000") });
            Assert.Equal("0000", root.Information.MY);
            Assert.Equal(ZigBeeNode.enumNodeType.Router, root.Child[0].Type);
            Assert.Null(ZigBeeNode.CreateNodeTree(new ZigBeeInfo[0]));
        }

        [Fact]
        public void DeviceRecordsMatchOnTheirAddress()
        {
            ZigBeeDeviceInfo_DB record = new ZigBeeDeviceInfo_DB(Info("R", "0002", "0", "40A1B2C3"));
            record.Name = "kitchen";
            // This report differs from the record in MY, device type and letter case of SL. IsSame
            // still holds, so the match rests on the SL address regardless of case. Update takes
            // the report's NI and type but keeps the record's own Name.
            ZigBeeInfo report = Info("E", "0004", "0", "40a1b2c3");
            report.NI = "renamed";
            Assert.True(record.IsSame(report));
            Assert.True(record.Update(report));
            Assert.Equal("renamed", record.NI);
            Assert.Equal("E", record.Type);
            Assert.Equal("kitchen", record.Name);
            // An SL of "99" matches no record, so Update returns false.
            Assert.False(record.Update(Info("E", "0004", "0", "99")));

            // Copy gives an object of the same class whose SourceAddress can be changed without
            // touching the record. Updating from a full record, unlike from a report, carries Name
            // across. NotSame shows the record keeps its own SourceAddress object afterwards.
            ZigBeeDeviceInfo_DB copy = (ZigBeeDeviceInfo_DB)record.Copy();
            copy.Name = "hall";
            copy.SourceAddress.Addr16Bits[0] = 0x00;
            Assert.True(record.Update(copy));
            Assert.Equal("hall", record.Name);
            Assert.NotSame(copy.SourceAddress, record.SourceAddress);
            Assert.False(record.IsSame(new ZigBeeDeviceInfo_DB(Info("R", "1", "0", "98"))));
        }

        [Fact]
        public void FirmwareVersionGivesTheDeviceType()
        {
            // The three four-digit versions give coordinator, router and end device. A
            // one-character string throws with the message "Wrong version", and a non-digit in the
            // second place also throws.
            Assert.Equal("C", ZigBeeFirmwareInfo.GetDeviceTypeByFirmwareVersion("2170"));
            Assert.Equal("R", ZigBeeFirmwareInfo.GetDeviceTypeByFirmwareVersion("2270"));
            Assert.Equal("E", ZigBeeFirmwareInfo.GetDeviceTypeByFirmwareVersion("2870"));
            Assert.Equal("Wrong version", Assert.Throws<Exception>(() => ZigBeeFirmwareInfo.GetDeviceTypeByFirmwareVersion("2")).Message);
            Assert.Throws<Exception>(() => ZigBeeFirmwareInfo.GetDeviceTypeByFirmwareVersion("2X"));
        }
    }
}
