/*
 * Works out whether the program is licensed and builds a status message in Output. It finds the
 * directory of the running assembly and stores it in TempDirectory. It reads a key from a file in
 * that directory, or falls back to a built-in key. The key then goes to a license manager object.
 * Marker files and key prefixes can hand the decision to CheckLicense or CheckLicense2. Otherwise
 * the manager's status bits choose the result.
 */
using System;
using System.IO;
using System.Reflection;
using IsLicense50;
using Helpers = PdfPrinting.ConversionHost.Helpers;
using Helpers2 = PdfPrinting.ConversionHost.Helpers.Helpers2;
using DocumentOperations = PdfPrinting.ConversionHost.Helpers.DocumentOperations;

namespace PdfPrinting
{
	internal sealed partial class LicenseChecker
	{
		public bool RunLicenseCheck()
		{
			bool licensed = false;
			// Default key, used as it is when the license file is missing.
			string key = Helpers2.DecodeString(250978844, 'G', null, 5);
			// Code base of the assembly that holds this object's runtime type, turned into text.
			string codeBase = (string)(object)Helpers2.ToText<object>(ConversionHost.GetAssemblyCodeBase<Assembly>(DocumentHelpers.GetTypeAssembly<Type>(DocumentHelpers.GetObjectType<object>(this, 168, 192), 889, 844), 695, 719), 482, 490);
			// Keeps the text that starts eight characters after the first match of the decoded
			// marker.
			string directory = (string)(object)DocumentOperations.SubstringFrom<string>(codeBase, ConversionHost.IndexOfText<string, string>(codeBase, Helpers2.DecodeString(250978432, '0', null, 0), '\u0382', 905) + 8, 'Φ', 948);
			// Cuts the text at the next marker, which leaves the directory used for every later
			// path.
			directory = (string)(object)DocumentHelpers.ExtractSubstring<string>(directory, 0, ConversionHost.IndexOfText<string, string>(directory, Helpers.DecodeStringFromAlt(4, 'A', 538205758), 'ɞ', 597), 368, 332);
			TempDirectory = directory;
			Output = ConversionHost.ConcatTextParts<string, string, string>(Helpers.DecodeString(null, 152707983, 8), label, Helpers2.DecodeString(250978953, '8', null, 1), 150, 158);
			Output = Helpers2.ConcatArguments<string, string, string, string>(Output, Helpers.DecodeString(null, 152708059, 7), directory, Helpers2.DecodeString(250978956, 'è', null, 4), 702, 'ʂ');

			string licensePath = ConversionHost.ConcatStrings<string, string>(directory, Helpers.DecodeString(null, 152708037, 5), 932, 940);
			FileInfo licenseFile = new FileInfo(licensePath);
			// Only the first line of the file is read, and it replaces the default key.
			if (Helpers.PathExists<FileSystemInfo>(licenseFile, '\u0014', 126))
			{
				StreamReader reader = (StreamReader)DocumentOperations.OpenText<FileInfo>(licenseFile, 743, 'ʱ');
				key = (string)(object)DocumentOperations.ReadTextLine<TextReader>(reader, 886, 797);
				// The key is cut to its first 42 characters, so a 50-character line keeps
				// characters 0–41.
				if (DocumentHelpers.GetLength<string>(key, '/', 'h') > 42)
				{
					key = (string)(object)DocumentHelpers.ExtractSubstring<string>(key, 0, 42, 215, 235);
				}
				Helpers2.CloseReader<TextReader>(reader, '¿', 225);
			}

			// The manager is created from a type found by a Guid, then given the product
			// definition.
			IsLicenseMgr licenseManager = (IsLicenseMgr)Helpers2.CreateInstance<Type>(Helpers.GetTypeFromClsid(new Guid(Helpers.DecodeString(null, 152707890, 1)), 'ą', 368), 622, 'ȡ');
			licenseManager.DefineProduct(10, Helpers.DecodeStringFromAlt(7, '5', 538203613), 3, 3, Helpers2.DecodeString(250979565, 'K', null, 6), Helpers.DecodeStringFromAlt(3, 's', 538203581));
			string licenseInfo = (string)(object)licenseManager.ValidateLicense(key);
			int status = licenseManager.GetStatus();

			// A marker file in the directory sends the decision to CheckLicense, skips the status
			// checks and never prints Output.
			if (Helpers.EvaluateStringFlag<string>(ConversionHost.ConcatStrings<string, string>(directory, Helpers.DecodeString(null, 152707851, 1), 342, 350), 653, 676))
			{
				return this.CheckLicense();
			}
			// Key prefixes are tested with IndexOfText == 0, so a match anywhere later in the key
			// does not count.
			if (ConversionHost.IndexOfText<string, string>(key, Helpers.DecodeString(null, 152707959, 0), 'Ͽ', 1012) == 0)
			{
				return this.CheckLicense2();
			}

			// These two prefix branches only add text to Output and leave licensed false.
			if (ConversionHost.IndexOfText<string, string>(key, Helpers.DecodeStringFromAlt(0, 'ó', 538203537), 'ħ', 300) == 0)
			{
				Output = ConversionHost.ConcatStrings<string, string>(Output, Helpers2.DecodeString(250979558, '\u0097', null, 7), 44, 36);
			}
			else if (ConversionHost.IndexOfText<string, string>(key, Helpers.DecodeString(null, 152707946, 0), '\u0084', 143) == 0)
			{
				Output = ConversionHost.ConcatStrings<string, string>(Output, Helpers.DecodeStringFromAlt(5, 'z', 538203246), 980, 988);
			}
			else if (this.HasFlag(status, 8) || this.HasFlag(status, 16) || this.HasFlag(status, 32) || this.HasFlag(status, 256) || this.HasFlag(status, 128))
			{
				Output = ConversionHost.ConcatTextParts<string, string, string>(Output, Helpers2.DecodeString(250979526, '®', null, 6), licenseInfo, 227, 235);
				licensed = false;
			}
			else if (this.HasFlag(status, 4))
			{
				// Bit 64 turns a bit-4 status into unlicensed.
				if (this.HasFlag(status, 64))
				{
					Output = string.Concat(Output, Helpers2.DecodeString(250979540, '¨', null, 8), licenseInfo);
					licensed = false;
				}
				else
				{
					Output = string.Concat(Output, Helpers.DecodeString(null, 152707930, 6), licenseInfo);
					licensed = true;
				}
			}
			else if (this.HasFlag(status, 2))
			{
				// Bit 2 gives licensed and adds the raw key to Output. A status with no checked
				// bit leaves licensed false.
				Output = string.Concat(Output, Helpers2.DecodeString(250979502, 'c', null, 6), key);
				licensed = true;
			}

			// Output is written to the console only when IncludeSubfolders is true.
			if (IncludeSubfolders)
			{
				Console.WriteLine(Output);
			}
			return licensed;
		}
	}
}
