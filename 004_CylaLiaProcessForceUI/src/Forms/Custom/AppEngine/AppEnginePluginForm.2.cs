/*
 * Shows a web page inside a form. Loading the form sets nothing up, so callers call InitPlugin
 * with a title and URL, which sets the form caption and points the web browser item named by
 * WebBrowserId at the URL.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AppEngine
{
    [LoadForm("CT_AEPlugin", "UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml", new[] { "CT_AEPlugin" }, RequiredLicenceType.AppEngine, RequiredLicenceType.Base)]
    public partial class AppEnginePluginForm : AbstractFormInitializer
    {
        public AppEnginePluginForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        public void InitPlugin(Form form, string title, string url)
        {
            try
            {
                // The freeze covers both the title change and the URL change, and the finally
                // block unfreezes the form even when the item lookup or cast fails.
                form.Freeze(true);
                form.Title = title;

                try
                {
                    var webBrowserItem = form.Items.Item(WebBrowserId);
                    ((WebBrowser)webBrowserItem.Specific).Url = url;
                }
                catch (Exception ex)
                {
                    throw ex;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
