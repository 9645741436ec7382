/*
 * Stores a part of the configuration in its own XML document: instance data, options, view status,
 * log window options, the quick link and a send list. Save and Load follow the same pattern as
 * Configuration. Load deserializes into a temporary instance and copies each member across, and
 * both methods return false on any exception instead of throwing. The constructor that takes a
 * Configuration copies that object's member values, so any members that are references are shared
 * with it.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using ZigBeeOp.Data;

namespace ZigBeeOp
{
    public class CopFile
    {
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
        /// <summary>
        /// Goes through the mQuickLink holder, so the XML stores only the LinkData it wraps.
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

        private LogWindowOptions mLogWindowOptions = new LogWindowOptions();
        private Options mOptions = new Options();
        private ViewStatus mViewStatus = new ViewStatus();
        private CommonData mInstanceData = new CommonData();
        private BaseList mSendDataList = new BaseList();
        private QuickLinkData mQuickLink = new QuickLinkData();

        /// <summary>
        /// The send list comes from the argument, not from cfg.SendDataList, so the caller chooses
        /// which list goes into the file.
        /// </summary>
        public CopFile(Configuration cfg, BaseList sendDataList)
        {
            this.InstanceData = cfg.InstanceData;
            this.LogWindowOptions = cfg.LogWindowOptions;
            this.Options = cfg.Options;
            this.QuickLink = cfg.QuickLink;
            this.SendDataList = sendDataList;
            this.ViewStatus = cfg.ViewStatus;
        }

        /// <summary>
        /// Needed by XmlSerializer, which creates the temporary instance in Load through a public
        /// parameterless constructor.
        /// </summary>
        public CopFile()
        {

        }
        /// <summary>
        /// The empty namespace mapping keeps the xsi and xsd declarations off the root element.
        /// </summary>
        public bool Save(XmlWriter writer)
        {
            bool ret = false;
            try
            {
                XmlSerializerNamespaces nsp = new XmlSerializerNamespaces();
                nsp.Add("", "");
                XmlSerializer serializer = new XmlSerializer(typeof(CopFile));
                serializer.Serialize(writer, this, nsp);
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }
        /// <summary>
        /// An empty name returns false without writing. The writer settings match
        /// Configuration.Save: tab indentation, no XML declaration, and each attribute on its own
        /// line.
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

        /// <summary>
        /// Members are copied only after Deserialize succeeds, so a bad document leaves this
        /// instance as it was and returns false.
        /// </summary>
        public bool Load(XmlReader reader)
        {
            bool ret = false;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(CopFile));
                CopFile tmp;
                tmp = (CopFile)serializer.Deserialize(reader);
                this.InstanceData = tmp.InstanceData;
                this.Options = tmp.Options;
                this.QuickLink = tmp.QuickLink;
                this.SendDataList = tmp.SendDataList;
                this.ViewStatus = tmp.ViewStatus;
                this.LogWindowOptions = tmp.LogWindowOptions;
                ret = true;
            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// A missing file returns false before a reader is made; errors while creating or reading
        /// also return false.
        /// </summary>
        public bool Load(string filename)
        {
            if (!System.IO.File.Exists(filename))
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
    }
}
