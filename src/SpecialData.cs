/*
 * Keeps quick-access link settings: one optional link, and a most-recently-used list of at most
 * ten links matched by their comment strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ZigBeeOp
{
	public class QuickLinkData
	{
		ZigBeeOp.Data.LinkData mQuickLink;
		public ZigBeeOp.Data.LinkData QuickLink
		{
			get { return this.mQuickLink; }
			set { this.mQuickLink = value; }
		}
		public QuickLinkData()
		{
			this.mQuickLink = null;
		}
	}

	public class QuickLinkListData
	{
		public System.Collections.ArrayList LinkListData = new System.Collections.ArrayList();
		public QuickLinkListData()
		{ }

		public void AddData(ZigBeeOp.Data.LinkData data)
		{
			if (data == null) return;
			string csData = data.GetCommentString();
			// If several entries match, the last match wins and only that one is removed.
			int duplicateIndex = -1;
			for (int i=0; i<LinkListData.Count; i++)
			{
				ZigBeeOp.Data.LinkData oldData = (ZigBeeOp.Data.LinkData)LinkListData[i];
				string csOldData = oldData.GetCommentString();
				if (csData ==  csOldData)
				{
					duplicateIndex = i;
				}
			}
			if (duplicateIndex!= -1)
			{
				LinkListData.RemoveAt(duplicateIndex);
			}
			 
			// The newest link goes first; ten entries plus a new distinct one make 11, so the
			// first ten are copied out and the oldest, at index 10, is dropped.
			LinkListData.Insert(0, data);
			if (LinkListData.Count > 10)
			{
				ZigBeeOp.Data.LinkData[] tenLinks = new ZigBeeOp.Data.LinkData[10];
				LinkListData.CopyTo(0,tenLinks,0, 10);
				LinkListData.Clear();
				LinkListData.AddRange(tenLinks);
			}
		}
	}
}
