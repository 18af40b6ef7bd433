/*
 * Checks a product license key that is read from a file beside the executable, and records the
 * outcome. readLicence finds and reads the file, routes it by its leading text, and hands a
 * 42-character key to ValidateKey. ValidateKey asks IsLicenseMgr to validate the key and reads the
 * returned status bits through HasStatus. Results come back as 0 or 3, while side effects go to
 * Program.IsBatchMode and to messages appended to licenseInfo.Name. The constructor gives Name an
 * empty start, so it must run before any append.
 */
using IsLicense50;
using System;
using System.Reflection;
using System.IO;
using PdfBridge;

namespace Welsavex.PDFJunction
{

    public partial class LicenseManager
    {
        private bool isValidated;
        /// <summary>
        /// Collects diagnostic text in its Name property across calls; it is printed at the end of
        /// ValidateKey.
        /// </summary>
        private MetadataEntry licenseInfo;

        /// <summary>
        /// Validates under product id 10 first. If any of status bits 8, 16, 32, 128 or 256 match,
        /// it redefines the product as id 9, validates again and branches the same way on the new
        /// status. Bit 4 succeeds unless bit 64 also matches, and bit 2 alone succeeds. Successful
        /// paths clear Program.IsBatchMode. A status matching none of the checked bits leaves valid
        /// false and batch mode unchanged.
        /// </summary>
        private bool ValidateKey(string key)
        {
            bool valid = false;
            IIsLicenseMgr manager = new IsLicenseMgr();
            manager.DefineProduct(10, "PDFJunction", 3, 3, "Welsavex", "Copyright (c) 2012 Welsavex");
            string result = manager.ValidateLicense(key);
            int status = manager.GetStatus();
            if (HasStatus(status, 8) || HasStatus(status, 16) || HasStatus(status, 32) || HasStatus(status, 256) || HasStatus(status, 128))
            {
                manager.DefineProduct(9, "PDFJunction", 3, 3, "Welsavex", "Copyright (c) 2012 Welsavex");
                result = manager.ValidateLicense(key);
                status = manager.GetStatus();
                if (HasStatus(status, 8) || HasStatus(status, 16) || HasStatus(status, 32) || HasStatus(status, 256) || HasStatus(status, 128))
                {
                    licenseInfo.Name = licenseInfo.Name + "\nGet Product Data failed" + result;
                    valid = false;
                }
                else if (HasStatus(status, 4))
                {
                    if (HasStatus(status, 64))
                    {
                        licenseInfo.Name = licenseInfo.Name + "\nInstall License failed" + result;
                        valid = false;
                    }
                    else
                    {
                        licenseInfo.Name = licenseInfo.Name + "\nVerify License failed" + result;
                        Program.IsBatchMode = false;
                        valid = true;
                    }
                }
                else if (HasStatus(status, 2))
                {
                    licenseInfo.Name = licenseInfo.Name + "\nValidate License failed" + key;
                    Program.IsBatchMode = false;
                    valid = true;
                }
            }
            else if (HasStatus(status, 4))
            {
                if (HasStatus(status, 64))
                {
                    licenseInfo.Name = licenseInfo.Name + "\nInstall License failed" + result;
                    valid = false;
                }
                else
                {
                    licenseInfo.Name = licenseInfo.Name + "\nVerify License failed" + result;
                    Program.IsBatchMode = false;
                    valid = true;
                }
            }
            else if (HasStatus(status, 2))
            {
                licenseInfo.Name = string.Concat(licenseInfo.Name, "\nValidate License failed", key);
                Program.IsBatchMode = false;
                valid = true;
            }
            // The accumulated message text is printed on every call, whatever the outcome.
            Console.WriteLine(licenseInfo.Name);
            return valid;
        }

        public int readLicence()
        {
            string licence = string.Empty;
            string location = GetType().Assembly.CodeBase.ToString();
            // Starts the cut eight characters past the marker text; when the marker is absent
            // IndexOf returns -1, so the cut starts at index 7.
            string folder = location.Substring(location.IndexOf("License Location: ") + 8);
            // Keeps only the text before the executable name, which is the folder that holds it.
            folder = folder.Substring(0, folder.IndexOf("PDFJunction.exe"));
            string licenceFile = folder + "</Code>";
            FileInfo file = new FileInfo(licenceFile);
            // If the file is missing, licence stays empty and falls through to the length check,
            // which returns 3.
            if (file.Exists)
            {
                TextReader reader = file.OpenText();
                licence = reader.ReadToEnd();
                reader.Close();
            }
            // Each prefix test uses IndexOf == 0, so the marker must start the text. A matched
            // prefix returns 0 whatever the outcome, with IsBatchMode carrying the result instead.
            if (licence.IndexOf("IsLicMgr") == 0)
            {
                if (ValidateLicenseAutobahn())
                {
                    Program.IsBatchMode = false;
                }
                else
                {
                    Program.IsBatchMode = true;
                }
                return 0;
            }
            if (licence.IndexOf("rdf") == 0)
            {
                Program.IsBatchMode = true;
                licenseInfo.Name = licenseInfo.Name + "Could not get file ";
                return 0;
            }
            if (licence.IndexOf("Key=\"") == 0)
            {
                Program.IsBatchMode = true;
                licenseInfo.Name = licenseInfo.Name + "Could not get file ";
                return 0;
            }
            if (licence.IndexOf("Key=\"") == 0)
            {
                Program.IsBatchMode = false;
                licenseInfo.Name = string.Concat(licenseInfo.Name, "Cannot find License.xml in RootFolder");
                return 0;
            }
            // Text shorter than 42 characters is rejected with 3. Longer text is cut to its first
            // 42 characters, so trailing newlines or extra content are ignored.
            if (licence.Length < 42)
            {
                Console.WriteLine("The length of the key is {0}", licence.Length);
                return 3;
            }
            licence = licence.Substring(0, 42);
            if (ValidateKey(licence))
            {
                return 0;
            }
            return 3;
        }

        /// <summary>
        /// True when status holds every bit of flag, or when status has no bits outside flag. For
        /// example, status 0 matches any flag, and status 4 matches both flag 4 and flag 12.
        /// </summary>
        private bool HasStatus(int status, int flag)
        {
            if ((status & flag) == status || (status & flag) == flag)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets every licenseInfo string to empty so later appends start from an empty message, and
        /// starts isValidated as false.
        /// </summary>
        public LicenseManager()
        {
            licenseInfo = new MetadataEntry();
            isValidated = false;
            licenseInfo.Name = string.Empty;
            licenseInfo.Value = string.Empty;
            licenseInfo.Key = string.Empty;
        }
    }
}
