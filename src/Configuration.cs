/*
 * Holds the application's saved settings and data lists, and writes or reads them as one XML
 * document with XmlSerializer. Load deserializes into a temporary instance and copies each member
 * across. It then rebuilds TabDataList by loading every file named in FileTagList and dropping
 * names whose file fails to load, so both lists keep the same order and length. Failures are
 * returned as false rather than thrown. The overloads without arguments use the default path from
 * HelpFunction.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections;
using ZigBeeOp.Data;
using System.Windows.Forms;

namespace ZigBeeOp
{
    public class Configuration
    {
        public Data.BaseList RuleDataList
        {
            get
            {
                return mRuleDataList;
            }
            set
            {
                mRuleDataList = value;
            }
        }
        public Data.BaseList ZigBeeDB
        {
            get
            {
                return mZigBeeDB;
            }
            set
            {
                mZigBeeDB = value;
            }
        }
        public LogWindowOptions LogWindowOptions
        {
            get
            {
                return mLogWindowOptions;
            }
            set
            {
                mLogWindowOptions = value;
            }
        }
        public Options Options
        {
            get
            {
                return mOptions;
            }
            set
            {
                mOptions = value;
            }
        }
        public ViewStatus ViewStatus
        {
            get
            {
                return mViewStatus;
            }
            set
            {
                mViewStatus = value;
            }
        }
        public CommonData InstanceData
        {
            get
            {
                return mInstanceData;
            }
            set
            {
                mInstanceData = value;
            }
        }
        public BaseList SendDataList
        {
            get
            {
                return mSendDataList;
            }
            set
            {
                mSendDataList = value;
            }
        }
        public BaseList LinkDataList
        {
            get
            {
                return mLinkDataList;
            }
            set
            {
                mLinkDataList = value;
            }
        }
        /// <summary>
        /// XmlIgnore keeps received data out of the file. Load still assigns it from the
        /// deserialized instance, which replaces it with that instance's new empty list.
        /// </summary>
        [XmlIgnore]
        public BaseList RecvDataList
        {
            get
            {
                return mRecvDataList;
            }
            set
            {
                mRecvDataList = value;
            }
        }
        /// <summary>
        /// Not saved; Load rebuilds it so that item i is the list loaded from FileTagList[i].
        /// </summary>
        [XmlIgnore]
        public ArrayList TabDataList
        {
            get
            {
                return mTabDataList;
            }
            set
            {
                mTabDataList = value;
            }
        }
        /// <summary>
        /// Written as an array of string elements; each entry is a file path that Load passes to
        /// BaseList.LoadFromFile.
        /// </summary>
        [XmlArray]
        [XmlArrayItem(typeof(string))]
        public ArrayList FileTagList
        {
            get
            {
                return mFileTagList;
            }
            set
            {
                mFileTagList = value;
            }
        }
        public QuickLinkListData QuickLinkListData
        {
            get
            {
                return mQuickLinkListData;
            }
            set
            {
                mQuickLinkListData = value;
            }
        }
        /// <summary>
        /// Reads and writes through the mQuickLink holder, so the XML stores only the LinkData it
        /// wraps.
        /// </summary>
        public LinkData QuickLink
        {
            get
            {
                return mQuickLink.QuickLink;
            }
            set
            {
                mQuickLink.QuickLink = value;
            }
        }
        public Data.BaseList SymbolList
        {
            get { return mSymbolList; }
            set { mSymbolList = value; }
        }

        /// <summary>
        /// Public field, so XmlSerializer saves and loads it along with the properties.
        /// </summary>
        public LogFileOptions LogFile = new LogFileOptions();

        private Data.BaseList mRuleDataList = new BaseList();
        private Data.BaseList mZigBeeDB = new BaseList();
        private LogWindowOptions mLogWindowOptions = new LogWindowOptions();
        public WebInterfaceOptions WebInterfaceOption = new WebInterfaceOptions();
        private ZigBeeOp.Options mOptions = new ZigBeeOp.Options();
        private ViewStatus mViewStatus = new ViewStatus();
        private Data.CommonData mInstanceData = new CommonData();
        private Data.BaseList mSendDataList = new BaseList();
        private Data.BaseList mLinkDataList = new BaseList();
        private Data.BaseList mRecvDataList = new BaseList();
        private ArrayList mTabDataList = new ArrayList();
        private ArrayList mFileTagList = new ArrayList();
        private QuickLinkListData mQuickLinkListData = new QuickLinkListData();
        private QuickLinkData mQuickLink = new QuickLinkData();
        private Data.BaseList mSymbolList = new BaseList();

        public Configuration()
        {
        }
        /// <summary>
        /// Members are assigned only after Deserialize succeeds, so a document that fails to
        /// deserialize leaves this instance as it was and returns false.
        /// </summary>
        public bool Load(XmlReader reader)
        {
            bool ret = false;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                Configuration tmp;
                tmp = (Configuration)serializer.Deserialize(reader);
                this.FileTagList = tmp.FileTagList;
                this.QuickLinkListData = tmp.QuickLinkListData;
                this.SymbolList = tmp.SymbolList;
                this.InstanceData = tmp.InstanceData;
                this.LinkDataList = tmp.LinkDataList;
                this.Options = tmp.Options;
                this.QuickLink = tmp.QuickLink;
                this.RecvDataList = tmp.RecvDataList;
                this.RuleDataList = tmp.RuleDataList;
                this.SendDataList = tmp.SendDataList;
                this.ViewStatus = tmp.ViewStatus;                
                this.LogWindowOptions = tmp.LogWindowOptions;
                this.LogFile = tmp.LogFile;
                // Cleared before the rebuild so tabs from an earlier load do not remain.
                TabDataList.Clear();
                this.ZigBeeDB = tmp.ZigBeeDB;   
                this.WebInterfaceOption = tmp.WebInterfaceOption;

                /* remove the file tag that correspondent file is not exist */
                for( int i =  FileTagList.Count - 1; i >= 0; i-- )
                {
                    BaseList list = new BaseList();
                    bool loadSucc = list.LoadFromFile(FileTagList[i].ToString());
                    if (loadSucc)
                        mTabDataList.Add(list);
                    else
                        FileTagList.RemoveAt(i);
                }
                // The loop added the lists last-first, so reversing puts them back in FileTagList
                // order: [C, A] becomes [A, C], matching the tags [A, C].
                mTabDataList.Reverse();

                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// A missing file returns false before any reader is made; errors while creating the reader
        /// also return false.
        /// </summary>
        public bool Load(string filename)
        {
            if (!File.Exists(filename))
                return false;

            bool ret = false;
            try
            {
                XmlReader reader = XmlReader.Create(@filename);
                ret = this.Load(reader);
                reader.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return ret;
        }
        public bool Load()
        {
            string filename = HelpFunction.GetDefaultConfigFilePath();
            return Load(filename);
        }
        /// <summary>
        /// Mapping the empty prefix to an empty namespace stops XmlSerializer from adding the xsi
        /// and xsd namespace declarations to the root element.
        /// </summary>
        public bool Save(XmlWriter writer)
        {
            bool ret = false;
            try
            {
                XmlSerializerNamespaces nsp = new XmlSerializerNamespaces();
                nsp.Add("", "");
                XmlSerializer serializer = new XmlSerializer(typeof(Configuration));
                serializer.Serialize(writer, this, nsp);
                ret = true;
            }
            catch( Exception)
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// An empty name returns false without writing. The file is written with tab indentation,
        /// no XML declaration, and each attribute on its own line.
        /// </summary>
        public bool Save(string filename)
        {
            bool ret = false;
            if (filename.Length == 0)
                return ret;
           
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = "\t";
            settings.OmitXmlDeclaration = true;
            settings.NewLineOnAttributes = true;
            
            try
            {
                using (XmlWriter writer = XmlWriter.Create(filename, settings))
                {
                    ret = Save(writer);
                    writer.Flush();
                    writer.Close();
                }
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
        public bool Save()
        {
            string filename = HelpFunction.GetDefaultConfigFilePath();
            return Save(filename);
        }
    }
}
