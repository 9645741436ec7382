/*
 * Static helpers for the tool: they build settings, log and help file paths, mostly under a
 * per-user application data folder that is created on demand and otherwise beside the running
 * assembly; they convert between strings, bytes, times and CommonData; and they validate
 * user-typed byte lists. Byte and text conversions use ISO-8859-1, so every byte maps to exactly
 * one character and back. Paths are joined with literal backslashes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Collections;
using ZigBeeOp.Data;

namespace ZigBeeOp
{
    public class HelpFunction
    {
        /// <summary>
        /// Outcome of CheckInput: when IsValid is false, StartPosition and Length mark the first
        /// rejected token within the checked string so it can be highlighted.
        /// </summary>
        public struct ValidateResult
        {
            public bool IsValid;
            public int StartPosition;
            public int Length;
            public ValidateResult(bool isValid, int nStartPosition, int nLength)
            {
                IsValid = isValid;
                StartPosition = nStartPosition;
                Length = nLength;
            }

            public string Dump()
            {
                string str = string.Format("IsValid {0} Start{1} Len{2}", IsValid, StartPosition, Length);
                return str;
            }
        }

        private static string defaultSymbolFileName = "Default.sym";
        private static string defaultPortSettingFileName = "Default.cps";
        private static string defaultSendDataSettingFileName = "Default.sds";
        private static string defaultAutoSendFileName = "Default.ass";
        private static string defaultRecDataListFileName = "Default.rds";
        private static string defaultConfigFileName = "ZigBeeOp.cfg";

        /// <summary>
        /// 獲取Serial port設定存儲路徑
        /// </summary>
        public static string GetDefaultPortSettingFilePath()
        {
            string strFilePath = GetPathOfUserData();

            return strFilePath + @"\" + defaultPortSettingFileName;
        }

        /// <summary>
        /// 獲取一般數據存儲路徑
        /// </summary>
        public static string GetPathOfUserData()
        {
            string strFileName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
            strFileName += @"\Serial Port Tool\ZigBee Operator";
            // CreateDirectory does nothing when the folder already exists, so every path getter
            // that calls this can rely on the folder being present.
            System.IO.Directory.CreateDirectory(strFileName);
            return strFileName;
        }

        public static string GetDefaultConfigFilePath()
        {
            string strFilePath = GetPathOfUserData();

            return strFilePath + @"\" + defaultConfigFileName;
        }

        /// <summary>
        /// 獲取Serial port接收數據存儲列表路徑
        /// </summary>
        public static string GetDefaultRecvDataListFilePath()
        {
            string strFilePath = GetPathOfUserData();

            return strFilePath + @"\" + defaultRecDataListFileName;
        }

        /// <summary>
        /// 獲取Serial port輸入框存儲路徑
        /// </summary>
        public static string GetDefaultSendDataSettingFilePath()
        {
            string strFilePath = GetPathOfUserData();

            return strFilePath + @"\" + defaultSendDataSettingFileName;
        }

        /// <summary>
        /// 獲取Serial auto send data路徑
        /// </summary>
        public static string GetDefaultAutoSendFilePath()
        {
            string strFilePath = GetPathOfUserData();

            return strFilePath + @"\" + defaultAutoSendFileName;
        }

        /// <summary>
        /// 獲取Seirial port符號表存儲路徑
        /// </summary>
        public static string GetDefaultSymbolFilePath()
        {
            // Unlike the other settings files, the symbol table is looked up beside the assembly,
            // not in the user data folder.
            string strFilePath = GetCurrentPath();

            return strFilePath + @"\" + defaultSymbolFileName;
        }

        /// <summary>
        /// 獲取Log File存儲路徑
        /// </summary>
        public static string GetDefaultLogFolder()
        {
            string strFilePath = GetPathOfUserData();

            return strFilePath + @"\LogFile";
        }

        public static string GetHelpPath()
        {
            string helpPath;

            helpPath = GetCurrentPath();
            helpPath = helpPath + @"\ZigBeeOperatorQuickStart.pdf";
            return helpPath;
        }

        public static string GetAppExePath()
        {
            Assembly entryExe = Assembly.GetEntryAssembly();

            return entryExe.Location;
        }

        public static string GetCurrentPath()
        {
            // Uses the assembly holding this code, which can differ from the entry assembly used
            // by GetAppExePath.
            Assembly exeAssembly = Assembly.GetExecutingAssembly();
            string strLocation = System.IO.Path.GetDirectoryName(exeAssembly.ManifestModule.FullyQualifiedName);

            return strLocation;
        }
        public static object EnumParse(Type enumType, string str)
        {
            return Enum.Parse(enumType, str);
        }

        public static int GetSingleSelectId(ListView list)
        {
            // Returns -1 when nothing is selected, otherwise the first selected index even if
            // several are selected.
            if (list.SelectedIndices.Count <= 0)
            {
                return -1;
            }

            return list.SelectedIndices[0];
        }

        public static CommonData ConvertStringToCommonData(string str)
        {
            CommonData tData = new CommonData();
            // Null or empty input returns a fresh CommonData without the Name being set.
            if (str == null || str.Length == 0)
            {
                return tData;
            }
            tData.Name = "Send Data";

            string[] strArray;
            // Expects the first comma-separated token to be an emViewFormat name and the hex
            // content to run from after the first double quote to just before the last character,
            // which is dropped as the closing quote; for Hex,"01 02" the content string is 01 02.
            // An unknown format name makes Enum.Parse throw.
            strArray = SplitString(str, new char[] { ',' });
            tData.Format = (emViewFormat)(Enum.Parse(typeof(emViewFormat), strArray[0]));
            int nContentStart = (str.IndexOf('"') + 1);
            string strContent = str.Substring(nContentStart, str.Length - nContentStart - 1);
            tData.Content = CommonData.GetBytesFromHexString(strContent);

            return tData;
        }

        /// <summary>
        /// Parses "HH:mm:ss.fff" as an offset from today. The fraction may be shorter or missing, so
        /// "12:30:05.5" gives 500 ms and "12:30:05" gives 0 ms.
        /// </summary>
        public static DateTime ConvertStringToDateTime(string str)
        {
            str = str.IndexOf('.') < 0 ? str + "." : str;
            // Padding to 11 characters keeps a fraction piece after the split: 12:30:05 becomes
            // 12:30:05. and then 12:30:05.00, because SplitString would drop the empty piece an
            // unpadded trailing dot leaves.
            str = str.Length < 11 ? str.PadRight(11, '0') : str;

            DateTime tTime = DateTime.Today;

            string[] strTemp;
            strTemp = SplitString(str, new char[] { '.' });
            // The fraction is padded or cut to three digits, so .5 reads as 500 and .12345 as 123.
            int nMilliseconds = strTemp[1].Length > 0 ? System.Convert.ToInt16(strTemp[1].PadRight(3, '0').Substring(0, 3)) : 0;
            
            tTime = tTime.AddMilliseconds(nMilliseconds);
            
            // A leading space in the hour, as in " 9:05:00", is read as a zero.
            string strTime = strTemp[0].Replace(' ', '0');
            strTemp = SplitString(strTime, new char[] { ':' });
            tTime = tTime.AddHours(System.Convert.ToInt32(strTemp[0]));
            tTime = tTime.AddMinutes(System.Convert.ToInt32(strTemp[1]));
            tTime = tTime.AddSeconds(System.Convert.ToInt32(strTemp[2]));
       
            return tTime;
        }

        /// <summary>
        /// Check Resistered Status
        /// </summary>
        public static emRegisterStatus CheckRegisterStatus()
        {
            return (emRegisterStatus.UNREGISTER);
        }

        /// <summary>
        /// Accepts a token only if it parses as a single byte in the given base: hex FF passes,
        /// decimal 256 fails on overflow, and every format other than Dec and Hex is rejected.
        /// </summary>
        public static bool ValidString(string str, emViewFormat type)
        {
            try
            {
                int nBase = 10;
                switch (type)
                {
                    case emViewFormat.Dec:
                        nBase = 10;
                        break;
                    case emViewFormat.Hex:
                        nBase = 16;
                        break;
                    default:
                        return false;
                } 

                Convert.ToByte(str, nBase);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static ValidateResult CheckInput(string str, emViewFormat type)
        {
            ValidateResult result = new ValidateResult(true, 0, 0);

            // Text, file, port status and wait entries are not byte lists, so they are accepted
            // unchecked.
            if (type == emViewFormat.Text)
            {
                return result;
            }

            if (type == emViewFormat.File)
            {
                return result;
            }

            if (type == emViewFormat.ComStatus)
            {
                return result;
            }

            if (type == emViewFormat.WaitPeriod || type == emViewFormat.WaitTime)
            {
                return result;
            }

            // Tokens are split on spaces, commas, tabs and line breaks; the first rejected one
            // stops the scan, and its position is found by searching the original string for its
            // text.
            char[] separator = { ' ', ',', '\r', '\n', '\t' };
            string[] strArray = SplitString(str, separator);
        
            for (int i = 0; i < strArray.Length; i++)
            {
                bool validString = ValidString(strArray[i], type);
                if (!validString)
                {
                    result.IsValid = validString;
                    result.StartPosition = str.IndexOf(strArray[i]);
                    result.Length = strArray[i].Length;
                    break;
                }
            }

            return result;
        }

        public static System.Text.Encoding GetISO8859Encoding()
        {
            System.Text.Encoding n_Encoding;

            n_Encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
            return n_Encoding;
        }

        public static byte[] ConvertStringToBytes(string str, string cr)
        {
            // Turns every line ending into cr; CRLF is collapsed first so it yields one cr, not
            // two. For a CRLF b LF c with cr set to CRLF, both breaks come out as CRLF.
            str = str.Replace("\r\n", "\r");
            str = str.Replace("\n", "\r");
            str = str.Replace("\r", cr);

            System.Text.Encoding n_Encoding;

            n_Encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
            return n_Encoding.GetBytes(str);
        }

        public static string ConvertBytesToString(byte[] bytes)
        {
            // Null returns an empty string; otherwise each byte becomes the character with the
            // same code.
            if (bytes == null)
            {
                return(string.Empty);
            }

            System.Text.Encoding n_Encoding;

            n_Encoding = System.Text.Encoding.GetEncoding("iso-8859-1");
            return n_Encoding.GetString(bytes, 0, bytes.Length);
        }

        public static string[] SplitString(string str, char[] separator)
        {
            // Empty pieces from adjacent or edge separators are dropped, so 1,,2, gives two tokens
            // and an empty string gives none.
            string[] strTemp = str.Split(separator);
            ArrayList alTemp = new ArrayList();

            for (int i = 0; i < strTemp.Length; i++)
            {
                if (strTemp[i] != string.Empty && strTemp[i] != null)
                {
                    alTemp.Add(strTemp[i]);
                }
            }

            strTemp = new string[alTemp.Count];
            alTemp.CopyTo(strTemp);
            return strTemp;
        }


        public static string TimeToStringLong(DateTime time)
        {
            // Produces HH:mm:ss.fff with three millisecond digits, which ConvertStringToDateTime
            // reads back.
            string strTime = time.ToString("HH:mm:ss");
            strTime += "." + time.Millisecond.ToString("D3");

            return strTime;
        }

        public static string GetBuildVersion()
        {
            System.Diagnostics.FileVersionInfo tVersionInfo
              = System.Diagnostics.FileVersionInfo.GetVersionInfo(HelpFunction.GetAppExePath());

            // FileVersion of the entry executable, prefixed with v and a space.
            string strVersion = "v " + tVersionInfo.FileVersion;

            return strVersion;
        }

        /// <summary>
        /// Makes path relative to rootPath by finding their longest shared prefix that ends in a
        /// backslash, compared case-insensitively, then adding one ..\ for each remaining folder of
        /// rootPath. For root C:\A\B and path C:\A\C\f.txt the shared part is C:\A\, leaving
        /// C\f.txt, and the one remaining backslash in C:\A\B\ gives ..\C\f.txt.
        /// </summary>
        public static string GetRelativePath(string rootPath, string path)
        {
            // A trailing backslash lets the last folder of rootPath count as a full segment during
            // comparison.
            if (!rootPath.EndsWith('\\'.ToString()))
            {
                rootPath += '\\';
            }

            int nPosStart = -1;
            int nIndexOfSlash = rootPath.IndexOf('\\');

            while (nIndexOfSlash >= 0)
            {
                nIndexOfSlash++;

                if (String.Compare(rootPath, 0, path, 0, nIndexOfSlash, true) != 0)
                {
                    break;
                }

                nPosStart = nIndexOfSlash;
                nIndexOfSlash = rootPath.IndexOf('\\', nIndexOfSlash);
            }

            // With no shared prefix, such as a different drive, path is returned unchanged.
            if (nPosStart >= 0)
            {
                path = path.Substring(nPosStart);
                nIndexOfSlash = rootPath.IndexOf("\\", nPosStart);
                
                while (nIndexOfSlash >= 0)
                {
                    path = "..\\" + path;
                    nIndexOfSlash = rootPath.IndexOf("\\", nIndexOfSlash + 1);
                }
            }

            return path;
        }

        public static bool IsUnderCommOpFolder(string fileName)
        {
            string cOpPath = Application.StartupPath.ToString();

            // Case-sensitive substring test against the startup folder, so a match anywhere in
            // fileName counts.
            return fileName.Contains(cOpPath);
        }
    }
}
