// Stand-in for the IsLicense50 licence manager COM server, which is not served. It validates no
// key: every status it answers is EKeyInvalid, so the programs keep to their trial mode. The
// interface and the status flags are the ones declared in PdfPrinting/src/topdf/InteropDeclarations.cs.
namespace IsLicense50
{
    public class IsLicenseMgr : IIsLicenseMgr
    {
        public void DefineProduct(int ProductID, string ProductName, int MajorVersion, int MinorVersion, string EncryptionKey, string PersistenceKey)
        {
        }

        public string ValidateLicense(string LicenseKey)
        {
            return string.Empty;
        }

        public int GetStatus()
        {
            return (int)ELicenseStatus.EKeyInvalid;
        }
    }
}
