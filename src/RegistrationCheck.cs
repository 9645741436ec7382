using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;

using System.Reflection;
using Microsoft.Win32;
using ZigBeeOp;

namespace ZigBeeOp
{
	public class SHAString
	{
		public string Encrypt(string plainText)
		{
			SHA1CryptoServiceProvider provider = new SHA1CryptoServiceProvider();
			byte[] plainBytes = System.Text.Encoding.Unicode.GetBytes(plainText);
			byte[] hashed = provider.ComputeHash(plainBytes);
			// The 20 hash bytes are read as UTF-16 text, which gives 10 characters that may not be
			// printable. The result is only compared for equality.
			string cipherText = System.Text.Encoding.Unicode.GetString(hashed, 0, hashed.Length);
			return cipherText;
		}
	}

	public class RegisterCheck
	{
		private const string STR_KEY = @"SOFTWARE\ZigBee Operator\";
		private const string STR_KEY64 = @"SOFTWARE\Wow6432Node\ZigBee Operator\";
		private const string STR_EXPIRATION = "ZBO Expiration 1.1";
		private const string STR_ENCRYPT =	"ZigBee Operator 1.1. This is developed by ZigBee Operator";

		private const string STR_FULL = "FULL";
		private const int EVALUATION_DATE = 30;

		private static bool mValid = false;
		private static bool mExpirationVerified = false;
		public static bool IsCorrectRegistrationCode(string code)
		{
			return ProductInfo.IsCorrect(code);
		}

		/// <summary>
		/// The lookup order is LocalMachine, LocalMachine under Wow6432Node, CurrentUser, then
		/// CurrentUser under Wow6432Node. The first key found is opened read-only. Errors are
		/// ignored, and the result is null when no key exists.
		/// </summary>
		private static RegistryKey OpenKey()
		{
			string exeName = Assembly.GetExecutingAssembly().GetName().Name;
			string key = STR_KEY + exeName;

			RegistryKey regKey = null;

			//** Firstly, try open the key from LocalMachine key.
			try
			{
				regKey = Registry.LocalMachine.OpenSubKey(key, false);
			}
			catch (Exception ex)
			{

			}

			//** If failed, then try open the key from LocalMachine key for 64 operating system.
			if (regKey == null)
			{
				try
				{
					key = STR_KEY64 + exeName;
					regKey = Registry.LocalMachine.OpenSubKey(key, false);
				}
				catch (Exception ex)
				{

				}
			}

			//** If also failed, then try open the key from current user key.
			if (regKey == null)
			{
				try
				{
					key = STR_KEY + exeName;
					regKey = Registry.CurrentUser.OpenSubKey(key,false);
				}
				catch (Exception ex)
				{

				}
			}

			//** If also failed, then try open the key from current user key for 64 operating system.
			if (regKey == null)
			{
				try
				{
					key = STR_KEY64 + exeName;
					regKey = Registry.CurrentUser.OpenSubKey(key, false);
				}
				catch (Exception ex)
				{

				}
			}
			return regKey;
		}

		/// <summary>
		/// Creation uses the same order as OpenKey. CreateSubKey also opens a key that already
		/// exists, and null is returned when every location fails.
		/// </summary>
		private static RegistryKey CreateKey()
		{
			string exeName = Assembly.GetExecutingAssembly().GetName().Name;
			string key = STR_KEY + exeName;
			RegistryKey regKey = null;
			
			//** Firstly, try create the key from LocalMachine key.
			try
			{
				regKey = Registry.LocalMachine.CreateSubKey(key);
			}
			catch (Exception ex)
			{
				regKey = null;
			}
			
			//** If failed, then try create the key from LocalMachine key for 64 operating system.
			if (regKey == null)
			{
				try
				{
					key = STR_KEY64 + exeName;
					regKey = Registry.LocalMachine.CreateSubKey(key);
				}
				catch (Exception ex)
				{
					regKey = null;
				}
			}


			//** If also failed, then try create the key from CurrentUser key.
			if (regKey == null)
			{
				try
				{
					key = STR_KEY + exeName;
					regKey = Registry.CurrentUser.CreateSubKey(key);
				}
				catch (Exception ex)
				{
					regKey = null;
				}
			}

			//** If also failed, then try create the key from CurrentUser key for 64 operating system.
			if (regKey == null)
			{
				try
				{
					key = STR_KEY64 + exeName;
					regKey = Registry.CurrentUser.CreateSubKey(key);
				}
				catch (Exception ex)
				{
					regKey = null;
				}
			}
			return regKey;
		}

		public static void BuildFullRegistration()
		{
			string ftext1 = (STR_FULL + STR_ENCRYPT);
			string sha1 = GetSHA1String(ftext1);
			RegistryKey regKey = CreateKey();
			if (regKey != null)
			{
				// This overwrites the same value the evaluation check reads, so afterwards
				// DaysLeft finds no matching day and returns 0.
				regKey.SetValue(STR_EXPIRATION, sha1);
				regKey.Close();
			}
			else
			{
				MessageBox.Show(@"Registration Error! Please email support@vendor.example for support!", "Error",MessageBoxButtons.OK);
			}
		}

		public static bool CheckFullRegistration()
		{
			bool bfull_out = false;
			try
			{
				string exeName = Assembly.GetExecutingAssembly().GetName().Name;
				string ftext1 = (STR_FULL + STR_ENCRYPT);
				string sha1 = GetSHA1String(ftext1);
				string key = STR_KEY + exeName;
				RegistryKey regKey = OpenKey();
				// If no key exists, regKey is null and the exception is caught, so the result is
				// false.
				string InstallString = regKey.GetValue(STR_EXPIRATION, "0").ToString();
				if (sha1 == InstallString)
				{
					bfull_out = true;
				}
			}
			catch (Exception ex)
			{
			}
			return bfull_out;
		}

		public static string GetSHA1String(string str)
		{
			SHAString shastring = new SHAString();
			string sha1 = shastring.Encrypt(str);
			return sha1;
		}

		public static int DaysLeft
		{
			get
			{
				int Days = 0;

				try
				{
					string exeName = Assembly.GetExecutingAssembly().GetName().Name;
					RegistryKey regKey = OpenKey();
					if (regKey != null)
					{
						string InstallString = regKey.GetValue(STR_EXPIRATION, "0").ToString();
						DateTime now = System.DateTime.Today;

						//** It will roughly check all the day until it find a correct one.
						for (int i = 0; i < EVALUATION_DATE + 1; ++i)
						{
							DateTime tmp = now.AddDays(i);
							// The value stored is a hash of the expiry date as an OLE Automation
							// number, plus STR_ENCRYPT and the assembly name. Offsets from today
							// through 30 are tried. With an expiry 20 days ahead, Days becomes 20.
							// An expired or missing entry gives 0.
							string sha1 = GetSHA1String(tmp.ToOADate().ToString() + STR_ENCRYPT + exeName);
							if (InstallString == sha1)
							{
								Days = i;
							}
						}
					}
				}
				catch
				{
					Days = 0;
				}
				return Days;
			}
		}

		public static bool CheckExpiration()
		{
			bool bValid = false;

			// one time check for valid period
			if (mExpirationVerified)
				bValid = mValid;
			else
			{
				//Check valid date in one time for valid period
				// If check not pass, always return false
				if (DaysLeft > 0)
				{
					bValid = true;
				}
			}

			// save result in the static class
			mValid = bValid;

			mExpirationVerified = true;

			// Always return false before install.
			return bValid;
		}

		//** This function will track how many days after the first run of the program.
		//** It will store the information into the registration.
		public static void Install()
		{
			try
			{
				string exeName = Assembly.GetExecutingAssembly().GetName().Name;
				BuildSHA1Expiration(exeName);
			}
			catch (Exception ex)
			{
			}
		}

		private static void BuildSHA1Expiration(string AssemblyName)
		{
			RegistryKey regKey;
			DateTime today = System.DateTime.Today;
			DateTime exptodate = today.AddDays(EVALUATION_DATE);
			string sha1 = GetSHA1String(exptodate.ToOADate().ToString() + STR_ENCRYPT + AssemblyName);
			bool sha1Installed = false;

			//** If there is already a install key, just ignore this function.
			RegistryKey key;
			string InstallString;
			try
			{
				key = OpenKey();
				InstallString = key.GetValue(STR_EXPIRATION, "0").ToString();
				// Any stored value, including the full-registration hash, stops a new expiry from
				// being written. "0" is what GetValue returns when the value is absent.
				if (InstallString!="0")
				{
					sha1Installed= true;
				}
			}
			catch(Exception ex)
			{
			}

			if (sha1Installed == false)
			{
				regKey = CreateKey();
				// If CreateKey returns null this throws, and Install swallows the exception, so
				// ProductInfo.Install is skipped.
				regKey.SetValue(STR_EXPIRATION, sha1);
				regKey.Close();

				ProductInfo.Install();
			}
		}
	}

	public class MachineInfo
	{
		/// <summary>
		/// to get the disk volume serial number
		/// </summary>
		/// <param name="strDriveLetter">type the drive letter like "C:"</param>
		/// <returns></returns>
		public static string GetVolumeSerial(string strDriveLetter)
		{
			if (strDriveLetter == "" || strDriveLetter == null)
				strDriveLetter = "C:";
			// When no drive letter is given, the WMI object for drive C: is queried.
			System.Management.ManagementObject disk = new System.Management.ManagementObject("win32_logicaldisk.deviceid=\"" + strDriveLetter + "\"");
			disk.Get();
			return disk["VolumeSerialNumber"].ToString();
		}

		/// <summary>
		///  to get the MAC address
		/// </summary>
		/// <returns></returns>
		public static string GetMACAddress()
		{
			System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
			System.Management.ManagementObjectCollection moc = mc.GetInstances();
			string MACAddress = String.Empty;
			foreach (System.Management.ManagementObject mo in moc)
			{
				// Only the first IP-enabled adapter in WMI order is used. The result is empty when
				// there is none, and "00:11:22:33:44:55" becomes "001122334455".
				if (MACAddress == String.Empty)  // only return MAC Address from first card
				{
					if ((bool)mo["IPEnabled"] == true) MACAddress = mo["MacAddress"].ToString();
				}
				mo.Dispose();
			}
			MACAddress = MACAddress.Replace(":", "");
			return MACAddress;
		}

		/// <summary>
		/// to get the CPU Processor ID
		/// </summary>
		/// <returns></returns>
		public static string GetCPUId()
		{
			string cpuInfo = String.Empty;
			string temp = String.Empty;
			System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_Processor");
			System.Management.ManagementObjectCollection moc = mc.GetInstances();
			foreach (System.Management.ManagementObject mo in moc)
			{
				if (cpuInfo == String.Empty)// only return cpuInfo from first CPU
				{
					// Only the ProcessorId of the first processor that WMI returns is used.
					cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
				}
			}
			return cpuInfo;
		}
	}
}
