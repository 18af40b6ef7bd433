/*
 * Checks a license key against a COM licensing component and reports the outcome as a display
 * string. readLicence is the entry point: trial prefixes are answered at once, keys that are not
 * exactly 42 characters are rejected, and other keys go to ValidateLicense. ValidateLicense tries
 * the professional product definition first and falls back to the standard one when that does not
 * give a valid status. The result is carried in the static Banner field, and the edition is
 * recorded in MainWindow.IsPE, so callers read these after the call rather than a return value.
 */
using System;
using System.IO;
using System.Management;
using System.Runtime.InteropServices;
using IsLicense50;

namespace PDFJunction.UI
{
    public class LicenseManager
    {
        private static bool IsTrial;
        private static bool IsPE = false;
        /// <summary>
        /// Static, so the last message is shared by every instance and survives between calls;
        /// readLicence returns it after validation.
        /// </summary>
        private static string Banner = string.Empty;
        private bool debug = false;
        /// <summary>
        /// Appended to on every validation and never cleared, so repeated calls on one instance
        /// carry earlier results into the console output.
        /// </summary>
        private string LicenseCheck = string.Empty;
        private string d = string.Empty;
        private string v = string.Empty;

        /// <summary>
        /// Returns true for a demo or permanent key under either definition. An invalid or expired
        /// first result, or a status that matches none of the branches, leads to the second
        /// definition, whose outcome overwrites Banner.
        /// </summary>
        private bool ValidateLicense(String key)
        {

            try
            {

                bool status = false;

                IsLicenseMgr License = new IsLicenseMgr();
                License.DefineProduct(10, "PDF Junction Professional", 3, 3, "pjp", "{4BA7259C-E880-420B-8A2A-5725094CC8F7}");

                String strMsg = License.ValidateLicense(key);
                int nStatus = License.GetStatus();

                // These flags are tested before the demo and permanent checks, so a status
                // carrying any of them alongside other bits is treated as invalid.
                if (IsTrue(nStatus, 8) || IsTrue(nStatus, 16) || IsTrue(nStatus, 32) || IsTrue(nStatus, 256) || IsTrue(nStatus, 128))
                {
                    LicenseCheck = LicenseCheck + "Invalid :" + strMsg;
                    Banner = "Invalid License";
                    status = false;

                }
                else if (IsTrue(nStatus, 4))
                {
                    // Inside the demo branch a set 64 bit makes the result expired; without it the
                    // demo key counts as valid.
                    if (IsTrue(nStatus, 64))
                    {
                        LicenseCheck = LicenseCheck + "Expired :" + strMsg;
                        Banner = "Expired License";
                        status = false;
                    }
                    else
                    {
                        LicenseCheck = LicenseCheck + "Demo Key :" + strMsg;
                        Banner = "Demo Key";
                        status = true;
                    }
                }
                else if (IsTrue(nStatus, 2)) //Permanent - status 2
                {
                    LicenseCheck = LicenseCheck + "Permanent License";
                    Banner = "Professional Permanent License";
                    // Only a permanent key changes MainWindow.IsPE here; demo and invalid results
                    // leave it as it was.
                    MainWindow.IsPE = true;
                    status = true;
                }

                // check the Standard license if the PE failed
                if (!status)
                {
                    // The same IsLicenseMgr object is redefined for the standard product and the
                    // same key is validated again; its permanent branch clears MainWindow.IsPE.
                    License.DefineProduct(9, "PDF Junction Standard", 3, 3, "pjs", "{070D0572-E44E-4B2B-AEC5-346C05370447}");

                    strMsg = License.ValidateLicense(key);
                    nStatus = License.GetStatus();

                    if (IsTrue(nStatus, 8) || IsTrue(nStatus, 16) || IsTrue(nStatus, 32) || IsTrue(nStatus, 256) || IsTrue(nStatus, 128))
                    {
                        LicenseCheck = LicenseCheck + "Invalid :" + strMsg;
                        Banner = "Invalid License";
                        status = false;

                    }
                    else if (IsTrue(nStatus, 4))
                    {
                        if (IsTrue(nStatus, 64)) //expired - status 64
                        {
                            LicenseCheck = LicenseCheck + "Expired :" + strMsg;
                            Banner = "Expired License";
                            status = false;
                        }
                        else                      //demo -status 4
                        {
                            LicenseCheck = LicenseCheck + "Demo Key :" + strMsg;
                            Banner = "Demo Key";
                            status = true;
                        }
                    }
                    else if (IsTrue(nStatus, 2)) //Permanent - status 2
                    {
                        LicenseCheck = LicenseCheck + "Permanent License";
                        Banner = "Standard Permanent License";
                        MainWindow.IsPE = false;
                        status = true;
                    }
                }

                Console.WriteLine(LicenseCheck);
                return status;


            }
            catch (COMException)
            {
                // A COMException is handled as a failure to create or call the licensing
                // component, so the banner explains how to register it; this catch must stay
                // before the general Exception catch.
                Banner = "Error trying to read license key, try registering the IsLicense50.dll in the bin folder of the installation directory.\n";
                Banner += "Launch the command prompt as Administrator, navigate to the bin directory and run 'regsvr32 IsLicense50.dll'";
                return false;
            }
            catch (Exception)
            {
                Banner = "Invalid License";
                return false;
            }
        }

        /// <summary>
        /// The argument is the key text itself and nothing is read from a file; a null key throws
        /// on IndexOf, which the catch turns into Invalid License.
        /// </summary>
        public string readLicence(string keyFile)
        {
            StreamReader sr;
            try
            {
                String line = String.Empty;
                String key = String.Empty;

                key = keyFile;

                // A key starting with TRIALSE or TRIALPE skips validation and only sets the
                // edition flag; IndexOf returning 0 means the prefix sits at the start.
                if (key.IndexOf("TRIALSE") == 0)
                {
                    MainWindow.IsPE = false;
                    return "Standard Edition Trial License";
                }

                if (key.IndexOf("TRIALPE") == 0)
                {
                    MainWindow.IsPE = true;
                    return "Professional Edition Trial License";
                }

                // Any other key must be exactly 42 characters; for example a 41-character key logs
                // its length and returns Invalid License without touching Banner.
                if (key.Length != 42)
                {
                    Console.WriteLine("The license key should be 42 characters - the key entered has {0}", key.Length);
                    return "Invalid License";
                }

                key = key.Substring(0, 42);

                // The boolean result is discarded and Banner is returned instead; if neither
                // definition's status matches a branch, Banner keeps its previous value.
                ValidateLicense(key);
                return Banner;
            }
            catch (Exception)
            {
                return "Invalid License";

            }
        }


        /// <summary>
        /// Returns true when every bit of nVal2 is set in nVal1, or every bit of nVal1 is set in
        /// nVal2. For example IsTrue(68, 64) gives 68 &amp; 64 = 64, equal to nVal2, so true, while
        /// IsTrue(6, 8) gives 6 &amp; 8 = 0, equal to neither, so false.
        /// </summary>
        private bool IsTrue(int nVal1, int nVal2)
        {
            if (((nVal1 & nVal2) == nVal1) || ((nVal1 & nVal2) == nVal2))
            {
                return true;
            }
            else
                return false;
        }


    }
}
