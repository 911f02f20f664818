/*
 * Loads a browser-hosting form whose initializer does nothing; a caller then calls InitPlugin with
 * a title and URL, which sets the title and loads the URL into the browser item named by
 * WebBrowserId while the form is frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AppEngine
{
    [LoadForm("CT_AEPlugin", "UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml", new string[] { "CT_AEPlugin" }, 
        RequiredLicenceType.AppEngine, RequiredLicenceType.ProdCap)]
    public partial class AppEnginePluginForm : AbstractFormInitializer
    {
        public AppEnginePluginForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Nothing is set up here, so the form shows content only after InitPlugin runs.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {            
			
        }

        public void InitPlugin(SAPbouiCOM.Form form, string title, string url)
        {            
            form.Freeze(true);

            form.Title = title;
            try
            {      
                // A failed lookup or cast is rethrown to the caller once the finally block has
                // unfrozen the form.
                var webBrowserItem = form.Items.Item(WebBrowserId);                
                ((SAPbouiCOM.WebBrowser)webBrowserItem.Specific).Url = url;
            }
            catch (Exception ex) { throw ex; }
            finally
            {                
                form.Freeze(false);
            }
        }
    }
}
