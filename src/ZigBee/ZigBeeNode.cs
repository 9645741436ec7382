/*
 * Builds a tree of ZigBee nodes from a flat array of ZigBeeInfo scan results. CreateNodeTree takes
 * the first coordinator ("C") as the root, or a made-up coordinator with MY "0000" if there is
 * none. It then places each remaining info under the first placed node whose IsChild accepts it.
 * The remaining list is passed over at most as many times as it held entries after the root was
 * taken, so a child listed before its parent is still placed in a later pass. Infos that never
 * find a parent are left out of the tree.
 */
using System;
using System.Collections;

namespace ZigBeeOp.ZigBee
{
    public class ZigBeeNode
    {
        public enum enumNodeType
        {
            Coordinator,
            Router,
            EndDevice,
        }
        public ZigBeeInfo Information;
        /// <summary>
        /// Stays null until the first AddChild, so a leaf has a null array, not an empty one.
        /// </summary>
        public ZigBeeNode[] Child;

        public ZigBeeNode()
        {
        }
        public ZigBeeNode(ZigBeeInfo info)
        {
            Information = info;
        }

        public enumNodeType Type
        {
            get
            {
                enumNodeType nodeType = enumNodeType.EndDevice;
                // Any type other than "C" or "R", including an empty one, counts as an end device.
                switch (Information.DeviceType)
                {
                    case "C":
                        nodeType = enumNodeType.Coordinator;
                        break;
                    case "R":
                        nodeType = enumNodeType.Router;
                        break;
                    case "E":
                    default:
                        nodeType = enumNodeType.EndDevice;
                        break;
                }
                return nodeType;
            }
        }

        private void AddChild(ZigBeeNode node)
        {
            ArrayList arrList = null;
            if (Child == null)
            {
                arrList = new ArrayList();
            }
            else
            {
                // Each add copies the existing children into a new list and builds a new array one
                // element longer.
                arrList = new ArrayList(Child);
            }
            arrList.Add(node);
            Child = (ZigBeeNode[])arrList.ToArray(typeof(ZigBeeNode));
        }

        public bool IsChild(ZigBeeInfo info)
        {
            try
            {
                // Both addresses are parsed as hex, so "0000" and "0" match. An info whose
                // ParentNetworkAddress is "0000" becomes a child of the fallback root.
                int infoParentNetworkAddress = System.Convert.ToInt32(info.ParentNetworkAddress, 16);
                int nodeMyAddress = System.Convert.ToInt32(Information.MY, 16);
                if (infoParentNetworkAddress == nodeMyAddress)
                    return true;

                // Reached only when the numbers differ: an info whose parent is "FFFE" goes under
                // any node whose own parent is also "FFFE".
                if (info.ParentNetworkAddress == "FFFE" && Information.ParentNetworkAddress == "FFFE")
                    return true;

                return false;
            }
            catch
            {
            }
            // A parse exception, such as one from an empty MY, skips the FFFE rule and returns
            // false.
            return false;
        }

        #region Create Tree
        public static ZigBeeNode CreateNodeTree(ZigBeeInfo[] infos)
        {
            // An empty array gives no tree at all.
            if (infos.Length == 0)
                return null;

            ArrayList nodes = new ArrayList();
            ArrayList infoList = new ArrayList(infos);
            ZigBeeNode rootNode = GetRootNode(infoList);//find the root
            nodes.Add(rootNode);
            // Example: [E1 whose parent is R1, R1 whose parent is 0000, C]. C is taken as the
            // root, leaving [E1,R1] and two passes. Walking backwards, R1 attaches to the root,
            // and then E1 finds R1 already placed. Walking backwards also keeps RemoveAt from
            // shifting entries not yet visited.
            for (int loop = infoList.Count; infoList.Count > 0 && loop > 0; loop--)
            {
                for (int i = (infoList.Count - 1); i >= 0; i--)
                {
                    ZigBeeInfo info = (ZigBeeInfo)infoList[i];
                    ZigBeeNode parent = GetParent(nodes, info);
                    if (parent != null)
                    {
                        ZigBeeNode child = new ZigBeeNode(info);
                        parent.AddChild(child);
                        nodes.Add(child);
                        infoList.RemoveAt(i);
                    }
                }
            }
            return rootNode;
        }
        static ZigBeeNode GetParent(ArrayList nodes, ZigBeeInfo info)
        {
            // Nodes are tried in the order they were placed, starting with the root, and the first
            // one to match becomes the parent.
            for (int i = 0; i < nodes.Count; i++)
            {
                ZigBeeNode node = (ZigBeeNode)nodes[i];
                if (node.IsChild(info))
                    return node;
            }
            return null;
        }
        static ZigBeeNode GetRootNode(ArrayList infoList)
        {
            ZigBeeNode rootNode = new ZigBeeNode();
            try
            {
                for (int i = 0; i < infoList.Count; i++)
                {
                    ZigBeeInfo info = (ZigBeeInfo)infoList[i];
                    if (info.DeviceType == "C")
                    {
                        rootNode.Information = info;
                        // Removing and then breaking at once keeps the index valid; later "C"
                        // infos stay in the list and can be attached as ordinary children.
                        infoList.RemoveAt(i);
                        break;
                    }
                }
            }
            catch (Exception)
            {
            }
            if (rootNode.Information == null)
            {
                // The fallback root has MY "0000", so infos whose parent address parses to zero
                // attach to it.
                rootNode.Information = new ZigBeeInfo();
                rootNode.Information.MY = "0000";
                rootNode.Information.DeviceType = "C";
            }
            return rootNode;
        }
        #endregion Create Tree
    }
}
