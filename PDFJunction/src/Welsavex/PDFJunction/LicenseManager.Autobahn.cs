/*
 * Reads the first line of license.txt from the application folder, keeps at most 35 characters,
 * and tries the key as product 2, then 3, then 4. For each try, the status bits decide: 8, 16, 32,
 * 128 or 256 add an invalid-type note and move on to the next product; 4 together with 64 add an
 * expiry note and stop; 2 or 4 set isValidated and stop. A missing file still leads to a check
 * with an empty key.
 */
using System;
using System.IO;
using IsLicense50;

namespace Welsavex.PDFJunction
{
    public partial class LicenseManager
    {
        /// <summary>
        /// Validates the key in license.txt beside the program as a client key, then as server
        /// keys, as pdf2tiff and pdf2txt do.
        /// </summary>
        public bool ValidateLicenseAutobahn()
        {
            string key = string.Empty;
            FileInfo file = new FileInfo(Path.Combine(Program.GetAppDirectory(), "license.txt"));
            if (file.Exists)
            {
                using (StreamReader reader = file.OpenText())
                    key = reader.ReadLine() ?? string.Empty;
                // For example, a 40-character line keeps characters 0 to 34, and a line of 35 or
                // fewer characters is kept whole.
                if (key.Length > 34)
                    key = key.Substring(0, 35);
            }
            else
            {
                Console.WriteLine("License file not found.");
            }

            IIsLicenseMgr manager = new IsLicenseMgr();
            for (int product = 2; product <= 4; product++)
            {
                manager.DefineProduct(product, "PDFJunction", 3, 0, "Welsavex", "Copyright (c) 2012 Welsavex");
                string result = manager.ValidateLicense(key);
                int status = manager.GetStatus();
                if (HasStatus(status, 8) || HasStatus(status, 16) || HasStatus(status, 32) || HasStatus(status, 256) || HasStatus(status, 128))
                {
                    licenseInfo.Name = licenseInfo.Name + "\nInvalid license type, " + result;
                    continue;
                }
                if (HasStatus(status, 4) && HasStatus(status, 64))
                {
                    licenseInfo.Name = licenseInfo.Name + "\nLicense keys: ExpirationDate:" + result;
                    break;
                }
                if (HasStatus(status, 2) || HasStatus(status, 4))
                {
                    isValidated = true;
                    break;
                }
            }
            Console.WriteLine(licenseInfo.Name);
            return isValidated;
        }
    }
}
