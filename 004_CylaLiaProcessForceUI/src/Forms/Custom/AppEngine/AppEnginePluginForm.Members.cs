namespace CylaLia.ProcessForce.UI.Forms.Custom.AppEngine
{
    public partial class AppEnginePluginForm
    {
        // The web browser item of the form XML that shows the plugin's page.
        private const string WebBrowserId = "PluginWeb";
    }
}
