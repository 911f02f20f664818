/*
 * Shows a web page inside a custom form. Loading the form does nothing itself, so callers must
 * then call InitPlugin on the open form with a title and URL. InitPlugin sets the caption and
 * points the WebBrowserId control at that address.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using RequiredLicenceType = CylaLia.ProcessForce.API.Core.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AppEngine
{
    [LoadForm(FormPosition: "CT_AEPlugin", XmlFile: "UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml", Position_Object: new[] {"CT_AEPlugin"}, LicenceType: RequiredLicenceType.LicenseProduction, LicenceTypeB1: RequiredLicenceType.RDTProfessional)]
    public partial class AppEnginePluginForm : AbstractFormInitializer
    {
        public AppEnginePluginForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        // Sets the caption before the try block, then looks up the browser item and assigns its
        // Url.
        public void InitPlugin(SAPbouiCOM.Form form, string title, string url)
        {
            form.Freeze(true);
            form.Title = title;
            try
            {
                var item = form.Items.Item(WebBrowserId);
                // The cast throws if the WebBrowserId item is not a web browser control; the
                // exception is rethrown to the caller.
                var webBrowser= (SAPbouiCOM.WebBrowser) item.Specific;
                webBrowser.Url = url;
            }
            catch (System.Exception exception)
            {
                throw exception;
            }
            finally
            {
                // Unfreezes the form whether or not the lookup succeeded.
                form.Freeze(false);
            }
        }
    }
}
