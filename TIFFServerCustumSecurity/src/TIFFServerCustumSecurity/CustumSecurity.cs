/*
 * Answers file access checks by allowing every request.
 */
namespace TIFFServerCustumSecurity
{
    public class CustumSecurity
    {
        #region Custom Security function Call

        public static bool AllowAccess(string fileName)
        {
            // fileName is never read, so null or empty also returns true.
            return true;
        }

        #endregion
    }
}
