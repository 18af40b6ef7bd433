/*
 * Decides the program's license mode and records it in the static pdf2tiff.IsTrial and
 * pdf2tiff.IsPE flags. ReadLicence reads the first line of LastUsed\LastUsed.txt next to the
 * executable. Depending on that line's prefix and length, it returns early, falls back to the
 * license.txt check in ValidateLicenseAutobahn, or passes the first 42 characters to
 * ValidateLicenseKey. Each validator defines products one after another on an
 * IsLicense50.IsLicenseMgr and judges the key by IsFlagSet tests on GetStatus. Each appends a
 * description to the shared message field and prints it before returning.
 */
using System;
using System.IO;
using System.Reflection;
namespace pdf2tiff
{
    public class LicenseManager
    {
        /// <summary>
        /// All three methods append to this field and it is never cleared except before
        /// ValidateLicenseKey's second attempt, so text from earlier calls on the same instance is
        /// printed again by later validations.
        /// </summary>
        private string message = string.Empty;

        /// <summary>
        /// Tries the key as product 10 and, if that does not succeed, as product 9; success means a
        /// deployment status (2 without 4) or a status with 4 but not 64.
        /// </summary>
        private bool ValidateLicenseKey(string f)
        {
            bool o = false;
            IsLicense50.IsLicenseMgr p = new IsLicense50.IsLicenseMgr();
            p.DefineProduct(10, "PRODUCT10_PUBLIC_KEY", 3, 3, "PRODUCT10_SECRET", "PRODUCT10_SALT");
            // The returned object is used only as text through "as string"; when it is not a
            // string, concatenation appends nothing.
            object l = p.ValidateLicense(f);
            int s = p.GetStatus();
            // Any of the statuses 8, 16, 32, 256 or 128 rejects the key outright; passing this
            // test with neither 4 nor 2 also leaves o false, but adds no message.
            if (!this.IsFlagSet(s, 8) && !this.IsFlagSet(s, 16) && !this.IsFlagSet(s, 32) && !this.IsFlagSet(s, 256) && !this.IsFlagSet(s, 128))
            {
                if (!this.IsFlagSet(s, 4))
                {
                    if (this.IsFlagSet(s, 2))
                    {
                        pdf2tiff.IsTrial = false;
                        message = message + "Deployment license: " + f;
                        o = true;
                    }
                }
                else if (this.IsFlagSet(s, 64))
                {
                    message = message + "License keys: ExpirationDate:" + (l as string);
                    o = false;
                }
                else
                {
                    message = message + "Server keys: ExpirationDate:" + (l as string);
                    o = true;
                }
            }
            else
            {
                message = message + "Invalid license type, " + (l as string);
                o = false;
            }
            // The second product is only tried after a failure, and the reset makes the printed
            // message describe that attempt alone.
            if (!o)
            {
                message = string.Empty;
                p.DefineProduct(9, "PRODUCT9_PUBLIC_KEY", 3, 3, "PRODUCT9_SECRET", "PRODUCT9_SALT");
                l = p.ValidateLicense(f);
                s = p.GetStatus();
                if (!this.IsFlagSet(s, 8) && !this.IsFlagSet(s, 16) && !this.IsFlagSet(s, 32) && !this.IsFlagSet(s, 256) && !this.IsFlagSet(s, 128))
                {
                    if (!this.IsFlagSet(s, 4))
                    {
                        if (this.IsFlagSet(s, 2))
                        {
                            message = message + "Deployment license: " + f;
                            pdf2tiff.IsTrial = false;
                            o = true;
                        }
                    }
                    else if (this.IsFlagSet(s, 64))
                    {
                        message = message + "License keys: ExpirationDate:" + (l as string);
                        o = false;
                    }
                    else
                    {
                        message = message + "Server keys: ExpirationDate:" + (l as string);
                        o = true;
                    }
                }
                else
                {
                    message = message + "Invalid license type, " + (l as string);
                    o = false;
                }
            }
            Console.WriteLine(message);
            return o;
        }
        public int ReadLicence()
        {
            string c = string.Empty;
            // CodeBase is a URI, so it is converted to a local file path before the directory is
            // cut out of it.
            string n = Assembly.GetAssembly(this.GetType()).CodeBase;
            n = new Uri(n).LocalPath;
            // Keeps everything before the executable name, e.g. "C:\Tools\pdf2tiff.exe" gives
            // "C:\Tools\"; a path without that name makes IndexOf return -1 and Substring throw.
            string h = n.Substring(0, n.IndexOf("pdf2tiff.exe"));
            string j = h + "LastUsed\\LastUsed.txt";
            FileInfo i = new FileInfo(j);
            if (i.Exists)
            {
                StreamReader k = i.OpenText();
                // An empty file yields null from ReadLine; the fallback keeps c empty, which later
                // fails the length test and returns 3.
                c = k.ReadLine() ?? string.Empty;
                k.Close();
            }
            // IndexOf(...) == 0 is a starts-with test; the prefixes are checked in order and the
            // first match decides the result.
            if (c.IndexOf("KEY_PREFIX_1") == 0)
                return 1;
            if (c.IndexOf("KEY_PREFIX_2") == 0)
            {
                pdf2tiff.IsTrial = true;
                message = message + "Invalid license key, 1";
                return 0;
            }
            if (c.IndexOf("KEY_PREFIX_3") == 0)
            {
                pdf2tiff.IsTrial = true;
                message = message + "Invalid license key, 2";
                return 0;
            }
            if (c.IndexOf("KEY_PREFIX_4") == 0)
            {
                pdf2tiff.IsTrial = false;
                pdf2tiff.IsPE = true;
                message = message + "License keys: ";
                return 0;
            }
            // Only a length of exactly 13 or of 42 and more continues, e.g. length 20 returns 3
            // and length 50 is cut to 42 below.
            if (c.Length != 13 && c.Length < 42)
            {
                Console.WriteLine("Wrong trial key string {0}", c.Length);
                return 3;
            }
            // Only a 13-character line reaches here; both outcomes return 0 and differ only in
            // IsTrial.
            if (c.Length < 42)
            {
                if (this.ValidateLicenseAutobahn())
                {
                    pdf2tiff.IsTrial = false;
                    return 0;
                }
                pdf2tiff.IsTrial = true;
                return 0;
            }
            c = c.Substring(0, 42);
            if (!this.ValidateLicenseKey(c))
                return 3;
            pdf2tiff.IsTrial = false;
            pdf2tiff.IsPE = true;
            return 0;
        }
        /// <summary>
        /// Returns true only when one of products 2, 3 or 4 accepts the first line of license.txt;
        /// a missing file leaves the built-in default key to be validated.
        /// </summary>
        public bool ValidateLicenseAutobahn()
        {
            bool v = false;
            string c = "DEFAULT_LICENSE_KEY";
            string n = Assembly.GetAssembly(this.GetType()).CodeBase;
            n = new Uri(n).LocalPath;
            n = n.Substring(0, n.IndexOf("pdf2tiff.exe"));
            FileInfo i = new FileInfo(n + "license.txt");
            if (i.Exists)
            {
                StreamReader k = i.OpenText();
                c = k.ReadLine() ?? string.Empty;
                // Lines longer than 35 characters are cut to their first 35; shorter lines are
                // kept whole.
                if (c.Length > 34)
                    c = c.Substring(0, 35);
                k.Close();
            }
            else
            {
                Console.WriteLine("License file not found.");
            }
            IsLicense50.IsLicenseMgr d = new IsLicense50.IsLicenseMgr();
            d.DefineProduct(2, "PRODUCT2_PUBLIC_KEY", 3, 0, "PRODUCT2_SECRET", "PRODUCT2_SALT");
            var o = d.ValidateLicense(c);
            int s = d.GetStatus();
            // The marker is checked before the status, so a key containing it is reported as trial
            // and returns false even if validation succeeded.
            if (c.IndexOf("KEY_MARKER") >= 0)
            {
                pdf2tiff.IsTrial = true;
                message = message + "Trial keys: ";
            }
            else if (!this.IsFlagSet(s, 8) && !this.IsFlagSet(s, 16) && !this.IsFlagSet(s, 32) && !this.IsFlagSet(s, 256) && !this.IsFlagSet(s, 128))
            {
                // Unlike ValidateLicenseKey, status 2 is tested before 4 here, so a key reporting
                // 2 is accepted as a client key without the 64 check.
                if (this.IsFlagSet(s, 2))
                {
                    message = message + "Client keys: " + c;
                    v = true;
                }
                else if (this.IsFlagSet(s, 4))
                {
                    if (this.IsFlagSet(s, 64))
                    {
                        message = message + "License keys: ExpirationDate:" + (o as string);
                        v = false;
                    }
                    else
                    {
                        message = message + "Server keys: ExpirationDate:" + (o as string);
                        v = true;
                    }
                }
            }
            else
            {
                // Reached only when product 2 is rejected; product 3 accepts only status 2, and
                // other passing statuses leave v false with no message.
                d.DefineProduct(3, "PRODUCT3_PUBLIC_KEY", 3, 0, "PRODUCT3_SECRET", "PRODUCT3_SALT");
                var q = d.ValidateLicense(c);
                int w = d.GetStatus();
                if (!this.IsFlagSet(w, 8) && !this.IsFlagSet(w, 16) && !this.IsFlagSet(w, 32) && !this.IsFlagSet(w, 256) && !this.IsFlagSet(w, 128))
                {
                    if (this.IsFlagSet(w, 2))
                    {
                        message = message + "Server Deployment license: " + c;
                        v = true;
                    }
                }
                else
                {
                    // Product 4 is the last attempt, and only its rejection adds the "Invalid
                    // license type" text.
                    d.DefineProduct(4, "PRODUCT4_PUBLIC_KEY", 3, 0, "PRODUCT4_SECRET", "PRODUCT4_SALT");
                    var e = d.ValidateLicense(c);
                    int r = d.GetStatus();
                    if (!this.IsFlagSet(r, 8) && !this.IsFlagSet(r, 16) && !this.IsFlagSet(r, 32) && !this.IsFlagSet(r, 256) && !this.IsFlagSet(r, 128))
                    {
                        if (this.IsFlagSet(r, 2))
                        {
                            message = message + "Server Deployment license: " + c;
                            v = true;
                        }
                    }
                    else
                    {
                        message = message + "Invalid license type, " + (e as string);
                        v = false;
                    }
                }
            }
            Console.WriteLine(message);
            return v;
        }
        private bool IsFlagSet(int f, int o)
        {
            bool p = false;
            if((f & o) == f)
                p = true;
            else if((f & o) == o)
                p = true;
            return p;
        }
    }
}
