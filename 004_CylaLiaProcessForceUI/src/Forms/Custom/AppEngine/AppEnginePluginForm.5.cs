/*
 * Hosts a web page inside a form. InitializeForm sets nothing up beyond a freeze and unfreeze.
 * InitPlugin takes an existing form, sets its title and points its web browser item at the given
 * URL.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using CylaLia.Core.UI.Events.SystemForms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AppEngine
{
    [LoadForm("UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml", new string[] { "CT_AEPlugin" }, RequiredLicenceType.PlanningCapacity, RequiredLicenceType.PlanningMaterials)]
    public partial class AppEnginePluginForm : AbstractFormInitializer
    {
        public AppEnginePluginForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Nothing is set up at load time, so the freeze and unfreeze pair wraps an empty
            // block.
            form.Freeze(true);
            try
            {
            }
            finally
            {
                form.Freeze(false);
            }
        }


        public void InitPlugin(Form form, String title, string url)
        {
            form.Freeze(true);
            try
            {
                form.Title = title;
                // The item named by WebBrowserId must be a WebBrowser control, or the cast throws.
                var item = form.Items.Item(WebBrowserId);
                ((WebBrowser)item.Specific).Url = url;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The form is unfrozen whether or not the title or URL assignment failed.
                form.Freeze(false);
            }
        }
    }
}
