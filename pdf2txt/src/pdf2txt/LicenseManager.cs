/*
 * Decides the licence state at start-up and sets the static TextExtractor.IsEnabled flag from it.
 * readLicence reads the first line of a ".ifl" file stored beside the executing assembly and
 * branches on a fixed set of prefixes. Lines without one of those prefixes go to ValidateLicense,
 * and one prefix goes to ValidateLicenseAutobahn. Those two methods define products on an
 * IsLicense50 manager, check the key, read a status bitmask and test it with IsItemSet. Status
 * text builds up in strMessage over all calls and is written to the console.
 */
using System;
using System.IO;
using System.Reflection;
using TextExtraction;

namespace pdf2txt
{
	public class LicenseManager: System.Object
	{
		private bool bLicenseByFile = false;	

		/// <summary>
		/// Only ever appended to, never cleared, so each console write repeats every message from
		/// earlier calls on this instance.
		/// </summary>
		private string strMessage = "";

		#region File License
		private string strData = "";
		#endregion

		#region File License History Locations
		private string strHistory = "";
        #endregion License History Location
        
        #region License Methods
        public LicenseManager()
        {
           
        }

		/// <summary>
		/// Returns 0 when a prefix branch is taken or the key validates, and 3 otherwise. A missing
		/// or empty file gives an empty string, which fails the length check and returns 3.
		/// </summary>
		public int readLicence()
		{
			#region ReadLicense
			string strEncryptedData = string.Empty;
            FileInfo fi; 

			fi = new FileInfo(Assembly.GetExecutingAssembly().Location + ".ifl"); 
			if(fi.Exists)
			{
				StreamReader sr;
				sr = fi.OpenText();
				// ReadLine returns null on an empty file, and the fallback keeps the IndexOf and
				// Length calls below from throwing.
				strEncryptedData = sr.ReadLine() ?? string.Empty;	
			
				sr.Close();
				sr = null;
			}

			// check File license by Component
			if(strEncryptedData.IndexOf("LICENSE_PREFIX_A") == 0)
			{
				// This branch ends with return 0 whatever the validation result is; only the
				// IsEnabled value depends on it.
				if(ValidateLicenseAutobahn()==true)
				{
					TextExtractor.IsEnabled = false;
				}
				else
				{
					TextExtractor.IsEnabled = true;
				}
				return 0;
			}

			if(strEncryptedData.IndexOf("LICENSE_PREFIX_B") == 0)
			{
				TextExtractor.IsEnabled = true;
				strMessage = strMessage + "Purchase a licence for accessing full features. ";
				return 0;
			}

			if(strEncryptedData.IndexOf("LICENSE_PREFIX_C") == 0)
			{
				TextExtractor.IsEnabled = true;
				strMessage = strMessage + "Purchase a licence for accessing full features. ";
				return 0;
			}

			if(strEncryptedData.IndexOf("LICENSE_PREFIX_D") == 0)
			{
				TextExtractor.IsEnabled = false;
				strMessage += "Product defined. ";
				return 0;
			}
	
			if(strEncryptedData.Length < 42)
            {
				Console.WriteLine("42 == {0}", strEncryptedData.Length);
				return 3;
			}

			// Keys longer than 42 characters are cut to their first 42, so trailing text on the
			// line is ignored.
			strEncryptedData = strEncryptedData.Substring(0, 42);
				
			if(ValidateLicense(strEncryptedData) == true)
			{
				return 0;
			}

            return 3;
            #endregion ReadLicense

		}
        
		/// <summary>
		/// Reads the .ifl file again on its own instead of taking the text readLicence already
		/// read.
		/// </summary>
		public bool ValidateLicenseAutobahn()
		{
			#region License Methods
			/// <summary>
			/// Checks to see if there is a valid license
			/// </summary>
			bool bResult = false;
            string strKey;

			// Read the Key - if exists
			strKey = "DEFAULT_LICENSE_KEY";

            FileInfo fi = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location + ".ifl");
			if(fi.Exists)
			{
				StreamReader sr;
				sr = fi.OpenText();
				strKey = sr.ReadLine() ?? string.Empty;
				// Any line of 35 or more characters is cut to exactly 35; for example, a
				// 50-character line keeps its first 35 and a 34-character line is left whole.
				if(strKey.Length > 34)
				{
					strKey = strKey.Substring(0, 35);
				}
				sr.Close();
				sr = null;
			}
			else
			{
				Console.WriteLine("License file is not found or the file may have been corrupted.");
			}

			IsLicense50.IIsLicenseMgr objLic;
			objLic = new IsLicense50.IsLicenseMgr();
			// If the status shows any of the flags 8, 16, 32, 128 or 256, the same key is tried
			// against product 3 and then product 4. Only that last attempt writes objStrOut into
			// the message.
			objLic.DefineProduct(2, "PRODUCT_CODE_2", 3, 0, "0", "0");
			
			object objStrOut = objLic.ValidateLicense(strKey);
			int nStatus = objLic.GetStatus();

			// The blocked-key check runs after validation, so the manager call happens even for
			// that key, and its status is ignored.
			if (strKey.IndexOf("BLOCKED_LICENSE_KEY") >= 0)
			{
				strMessage = strMessage + "Message: \n";
			}
			else if (!(IsItemSet(nStatus, 8) || IsItemSet(nStatus, 16) || IsItemSet(nStatus, 32) || IsItemSet(nStatus, 256) || IsItemSet(nStatus, 128)))
			{
				if (IsItemSet(nStatus, 2))
				{
					strMessage = strMessage + "\nValid License? " + strKey;
					bResult = true;
				}
				else if (IsItemSet(nStatus, 4))
				{
					if (IsItemSet(nStatus, 64))
					{
						strMessage = strMessage + "Message: \n" + (objStrOut as string);
					}
					else
					{
						strMessage = strMessage + "\nValid License? " + (objStrOut as string);
						bResult = true;
					}
				}
			}
			else
			{
				objLic.DefineProduct(3, "PRODUCT_CODE_3", 3, 0, "0", "0");
				objStrOut = objLic.ValidateLicense(strKey);
				nStatus = objLic.GetStatus();

				if (!(IsItemSet(nStatus, 8) || IsItemSet(nStatus, 16) || IsItemSet(nStatus, 32) || IsItemSet(nStatus, 256) || IsItemSet(nStatus, 128)))
				{
					if (IsItemSet(nStatus, 2))
					{
						strMessage = strMessage + "Product defined. " + strKey;
						bResult = true;
					}
				}
				else
				{
					objLic.DefineProduct(4, "PRODUCT_CODE_4", 3, 0, "0", "0");
					objStrOut = objLic.ValidateLicense(strKey);
					nStatus = objLic.GetStatus();

					if (!(IsItemSet(nStatus, 8) || IsItemSet(nStatus, 16) || IsItemSet(nStatus, 32) || IsItemSet(nStatus, 256) || IsItemSet(nStatus, 128)))
					{
						if (IsItemSet(nStatus, 2))
						{
							strMessage = strMessage + "Product defined. " + strKey;
							bResult = true;
						}
					}
					else
					{
						strMessage = strMessage + "Message: \n" + (objStrOut as string);
						bResult = false;
					}
				}
			}

            Console.WriteLine(strMessage);
            return bResult;
			#endregion
		}

        /// <summary>
        /// Tries product 10, then product 9 if any of flags 8, 16, 32, 128 or 256 is reported.
        /// Either success path sets TextExtractor.IsEnabled to false and returns true.
        /// </summary>
        private bool ValidateLicense(string m)
        {
            bool bResult = false;
            object objStrOut;
            int nStatus;

            IsLicense50.IIsLicenseMgr objLic;
            objLic = new IsLicense50.IsLicenseMgr();
            objLic.DefineProduct(10, "PRODUCT_CODE_10", 3, 3, "Developer", "machine01");

            objStrOut = (object)objLic.ValidateLicense(m);
            nStatus = (objLic as IsLicense50.IIsLicenseMgr).GetStatus();

            if (IsItemSet(nStatus, 8) || IsItemSet(nStatus, 16) || IsItemSet(nStatus, 32) || IsItemSet(nStatus, 256) || IsItemSet(nStatus, 128))
            {
                objLic.DefineProduct(9, "PRODUCT_CODE_9", 3, 3, "anything", "machine01");

                objStrOut = objLic.ValidateLicense(m);
                nStatus = objLic.GetStatus();

                if (IsItemSet(nStatus, 8) || IsItemSet(nStatus, 16) || IsItemSet(nStatus, 32) || IsItemSet(nStatus, 256) || IsItemSet(nStatus, 128))
                {
                    strMessage = strMessage + "Message: \n" + (objStrOut as string);
                    bResult = false;
                }
                else if (IsItemSet(nStatus, 4))
                {
                    if (IsItemSet(nStatus, 64))
                    {
                        strMessage = strMessage + "Message: \n" + (objStrOut as string);
                        bResult = false;
                    }
                    else
                    {
                        strMessage = strMessage + "\nValid License? " + (objStrOut as string);
                        TextExtractor.IsEnabled = false;
                        bResult = true;
                    }
                }
                else if (IsItemSet(nStatus, 2))
                {
                    strMessage = strMessage + "Product defined. " + m;
                    TextExtractor.IsEnabled = false;
                    bResult = true;
                }
            }
            else if (IsItemSet(nStatus, 4))
            {
                if (IsItemSet(nStatus, 64))
                {
                    strMessage = strMessage + "Message: \n" + (objStrOut as string);
                    bResult = false;
                }
                else
                {
                    strMessage = strMessage + "\nValid License? " + (objStrOut as string);
                    TextExtractor.IsEnabled = false;
                    bResult = true;
                }
            }
            else if (IsItemSet(nStatus, 2))
            {
                strMessage = strMessage + "Product defined. " + m;
                TextExtractor.IsEnabled = false;
                bResult = true;
            }

            Console.WriteLine(strMessage);
            return bResult;
        }
        #endregion

        /// <summary>
        /// Returns true when the bits of one argument are all contained in the other. For example,
        /// with m=6 and n=2, 6&amp;2=2 equals n, so the result is true. With m=5 and n=2, the AND
        /// is 0 and matches neither, so it is false. A status of 0 makes (0&amp;n)==m, so every
        /// flag test returns true.
        /// </summary>
        private bool IsItemSet(int m, int n)
		{
			bool bReturn = false;

			//Compare the two values, if the bits of one are all contained in the other then return TRUE.
			if (!((m & n) == m || (m & n) == n)) 
			{ 
				//The bit is not set, return FALSE.
				bReturn = false;
			} 
			else 
			{
				bReturn = true;
			} 

			return bReturn;
		}
	}
}
