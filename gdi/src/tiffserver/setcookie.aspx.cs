using System;
using tiffserver.Properties;
namespace tiffserver
{
    public partial class setcookie : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                string name = Request["name"];
                string value = Request["value"];
                // The session and sign-in cookies belong to the server: a page may not set them.
                string sessionCookie = ((System.Web.Configuration.SessionStateSection)System.Configuration.ConfigurationManager.GetSection("system.web/sessionState")).CookieName;
                if (!string.Equals(name, sessionCookie, StringComparison.OrdinalIgnoreCase) && !string.Equals(name, System.Web.Security.FormsAuthentication.FormsCookieName, StringComparison.OrdinalIgnoreCase))
                    Response.Cookies[name].Value = value;
            }
            catch (System.Threading.ThreadAbortException)
            {
                //do nothing as this is thrown when we try to redirect using Session storage
            }
            catch (Exception ex)
            {
                ValteVel.ValteVel tsTemp = new ValteVel.ValteVel();
                tsTemp.writeToTSLog(ex.Message + ":" + ex.Source + ":" + ex.InnerException + ":" + ex.StackTrace);
            }
        }
    }
}
