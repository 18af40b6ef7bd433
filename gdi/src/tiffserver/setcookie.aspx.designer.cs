namespace tiffserver
{
    public partial class setcookie
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
