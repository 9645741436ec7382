/*
 * Holds an ordered ArrayList of BaseData items, edits it by index, and loads or saves it. Loading
 * picks a reader by file extension: .txt, .dec and .hex files make one CommonData per line in the
 * matching format, and any other extension is read as XML. Saving through SaveToFile always writes
 * XML by serializing the whole BaseList, which XmlSerializer can only do for the item types listed
 * on DataList. Loaders that pass their checks clear the list first, so a failed load leaves it
 * empty or partly filled.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using ZigBeeOp.ZigBee;

namespace ZigBeeOp.Data
{
    public class BaseList
    {
        [XmlArray("ColumnWidth")]
        public int[] ColumnWidth;
        /// <summary>
        /// Each attribute maps an allowed item type to an element named after that type; an item of
        /// an unlisted type makes serialization fail.
        /// </summary>
        [XmlElement(typeof(SingleRule))]
        [XmlElement(typeof(ZigBeeDeviceInfo_DB))]
        [XmlElement(typeof(GroupRule))]
        [XmlElement(typeof(CommonData))]
        [XmlElement(typeof(PortData))]
        [XmlElement(typeof(UdpData))]
        [XmlElement(typeof(TcpClientData))]
        [XmlElement(typeof(TcpServerData))]
        [XmlElement(typeof(AsciiData))]
        public ArrayList DataList = new ArrayList();

        public BaseList()
        {
            DataList = new ArrayList();
        }

        public BaseList(ArrayList dataList)
        {
            // Keeps the caller's list itself, so later changes through either reference affect
            // both.
            DataList = dataList;
        }

        // Get Item
        public BaseData GetItem(int index)
        {
            // An index out of range throws ArgumentOutOfRangeException, and an item that is not
            // BaseData throws InvalidCastException.
            return (BaseData)DataList[index];
        }

        // Copy
        public BaseList Copy()
        {
            // The new list gets copies of the items from each item's own Copy, but not
            // ColumnWidth.
            BaseList newList = new BaseList();
            for (int i = 0; i < GetItemCount(); i++)
            {
                newList.AppendItem(GetItem(i).Copy());
            }
            return newList;
        }

        // Save and Load info
        public string GetTagString()
        {
            // Only the first item's type decides the tag; a type derived from BaseRule or LinkData
            // is reported under that base name, such as "BaseRuleCollection".
            if(IsEmpty())
                return "ItemCollection";
            Type tp = GetItem(0).GetType();
            if (tp.IsSubclassOf(typeof(BaseRule)))
                tp = typeof(BaseRule);
            if (tp.IsSubclassOf(typeof(LinkData)))
                tp = typeof(LinkData);
            return tp.Name + "Collection";
        }

        public bool IsEmpty()
        {
            return DataList.Count == 0;
        }

        #region Edit
        public int GetItemCount()
        {
            return DataList.Count;
        }
        public void AppendItem(BaseData data)
        {
            DataList.Add(data);
        }
        public void DeleteItem(int index)
        {
            DataList.RemoveAt(index);
        }
        public void Clear()
        {
            DataList.Clear();
        }
        public void InsertItem(int index, BaseData data)
        {
            DataList.Insert(index, data);
        }
        public void ReplaceItem(int index, BaseData data)
        {
            DataList.RemoveAt(index);
            DataList.Insert(index, data);
        }

        /// <summary>
        /// Moves the item at index up by moving its upper neighbour down: MoveUp(2) on [A,B,C]
        /// removes B and reinserts it at 2, giving [A,C,B]. Index 0 or below does nothing.
        /// </summary>
        public void MoveUp(int index)
        {
            if (index <= 0)
                return;
            BaseData tmp = (BaseData)DataList[index - 1];
            DataList.RemoveAt(index - 1);
            DataList.Insert(index, tmp);
        }

        /// <summary>
        /// MoveDown(0) on [A,B,C] removes B and reinserts it at 0, giving [B,A,C]; the last index
        /// and -1 do nothing.
        /// </summary>
        public void MoveDown(int index)
        {
            if (index >= DataList.Count - 1 || index == -1)
                return;
            BaseData tmp = (BaseData)DataList[index + 1];
            DataList.RemoveAt(index + 1);
            DataList.Insert(index, tmp);
        }
        #endregion Edit

        #region Load
        public bool LoadFromFile(string fileName)
        {
            bool success = false;
            // The extension is compared in lower case, so ".TXT" is read as text; a name with no
            // extension is read as XML.
            string extName = Path.GetExtension(fileName).ToLower();
            if (extName == ".txt")
            {
                success = LoadSendDataFromTxtFile(fileName);
            }
            else if (extName == ".dec")
            {
                success = LoadSendDataFromDecFile(fileName);
            }
            else if (extName == ".hex")
            {
                success = LoadSendDataFromHexFile(fileName);
            }
            else
            {
                success = LoadFromXmlFile(fileName);
            }
            return success;
        }

        public bool LoadSendDataFromTxtFile(string fileName)
        {
            // A missing file or a wrong extension returns false before Clear, so the current items
            // survive.
            if (!File.Exists(fileName) || Path.GetExtension(fileName).ToLower() != ".txt")
            {
                return false;
            }
            return LoadSendDataFromFile(fileName, emViewFormat.Text);
        }

        public bool LoadSendDataFromFile(string fileName, emViewFormat format)
        {
            bool success = false;
            Clear();
            try
            {
                using (StreamReader sr = new StreamReader(fileName))
                {
                    string tmp;
                    int id = 0;
                    // Each line read becomes one item, named by its 1-based line number, and its
                    // Comments record the file name and line.
                    while ((tmp = sr.ReadLine()) != null)
                    {
                        id++;
                        CommonData data = new CommonData();
                        data.Name = id.ToString();
                        data.Format = format;
                        data.Content = CommonData.GetBytes(tmp, format);
                        data.Comments = "From " + Path.GetFileName(fileName) + " line: " + id.ToString();
                        DataList.Add(data);
                    }
                }
                success = true;
            }
            catch (Exception)
            {
                // An exception while reading or converting a line returns false, keeping the items
                // already added.
                success = false;
            }
            return success;
        }
        public bool LoadSendDataFromDecFile(string fileName)
        {
            if (!File.Exists(fileName) || Path.GetExtension(fileName).ToLower() != ".dec")
            {
                return false;
            }
            return LoadSendDataFromFile(fileName, emViewFormat.Dec);
        }
        public bool LoadSendDataFromHexFile(string fileName)
        {
            if (!File.Exists(fileName) || Path.GetExtension(fileName).ToLower() != ".hex")
            {
                return false;
            }
            return LoadSendDataFromFile(fileName, emViewFormat.Hex);
        }
        public bool LoadFromXmlFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                return false;
            }
            // Cleared before the try, so a file that fails to parse leaves the list empty.
            Clear();
            try
            {
                using (XmlReader reader = XmlReader.Create(fileName))
                {
                    LoadFromXmlStream(reader);
                    reader.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public void LoadFromXmlStream(XmlReader reader)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(BaseList));
            // The file is deserialized into a separate BaseList first; the fields of this list
            // change only after deserialization succeeds.
            BaseList tmp = (BaseList)serializer.Deserialize(reader);
            ColumnWidth = tmp.ColumnWidth;
            DataList = tmp.DataList;
        }
        #endregion Load


        #region Save
        public bool SaveToFile(string fileName)
        {
            bool success = false;

            Path.GetExtension(fileName).ToLower();
            // Every file name, including ".txt", is written as XML here.
            success = SaveToXmlFile(fileName);
            return success;
        }

        /// <summary>
        /// Creates or overwrites a .txt file. Every item must be CommonData.
        /// If one is not, writing stops and false is returned, with the earlier lines already in
        /// the file.
        /// </summary>
        public bool SaveSendDataToTxtFile(string fileName)
        {
            if (Path.GetExtension(fileName).ToLower() != ".txt")
            {
                return false;
            }
            try
            {
                using (StreamWriter sw = new StreamWriter(fileName))
                {
                    for (int i = 0; i < DataList.Count; i++)
                    {
                        CommonData tmp = (CommonData)DataList[i];
                        sw.WriteLine(tmp.GetTextString());
                    }
                    sw.Flush();
                    sw.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;

        }
        private bool SaveToXmlFile(string fileName)
        {
            // An empty name returns false without touching the disk; a null name throws
            // NullReferenceException, since this check is outside the try.
            if (fileName.Length == 0)
                return false;
            // Tab indentation, no XML declaration, and each attribute on its own line.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            settings.OmitXmlDeclaration = true;
            settings.NewLineOnAttributes = true;

            try
            {
                using (XmlWriter wr = XmlWriter.Create(fileName, settings))
                {
                    SaveToXmlStream(wr);
                    wr.Flush();
                    wr.Close();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        public void SaveToXmlStream(XmlWriter writer)
        {
            XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace stops XmlSerializer from adding the
            // xsi and xsd declarations to the root element.
            ns.Add(string.Empty, string.Empty);

            XmlSerializer serializer = new XmlSerializer(typeof(BaseList));
            serializer.Serialize(writer, this, ns);
        }
        #endregion // Save
    }
}
