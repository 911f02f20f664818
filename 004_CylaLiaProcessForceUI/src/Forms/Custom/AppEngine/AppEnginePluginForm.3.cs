/*
 * Hosts a web browser item on a form and points it at an address supplied by the caller.
 * InitializeForm only freezes and unfreezes the form. The page is loaded later through InitPlugin,
 * which sets the window title and the browser's Url. Each method pairs Freeze(true) with
 * Freeze(false) so that the form is unfrozen again.
 */
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.AppEngine
{
    using SAPbouiCOM;

    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.MenuManagement;
    using CylaLia.Core.UI.Forms;
    using System;
    using CylaLia.Core.DI.Database.Managers;
    using CylaLia.Core.DI.SystemKernel;
    using CylaLia.Core.DI;
    using CylaLia.Core.DI.Database.Settings;
    using CylaLia.Core;
    using CylaLia.ProcessForce.API.CustomFieldsMapping;
    using CylaLia.ProcessForce.API.Documents.DocumentLines;
    using OfflineClientContext = API.OfflineClient.OfflineClientContext;
    using LogType = CylaLia.ProcessForce.API.OfflineClient.Class.LogType;
    using CylaLia.ProcessForce.Database.Tables;
    using PostSharp.Patterns.Diagnostics;

    [LoadForm("CT_AEPlugin", @"UI/Forms/Custom/AppEngine/CT_AppEnginePluginForm.xml", new string[] { "CT_AEPlugin" },  RequiredLicenceType.ProductionProcesses)]
    public class AppEnginePluginForm : AbstractFormInitializer
    {
        public AppEnginePluginForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        // Expects the form to hold an item with the id PluginWeb whose Specific is a WebBrowser.
        // If the lookup or the cast fails, the exception propagates after the finally block has
        // unfrozen the form.
        public void InitPlugin(SAPbouiCOM.Form form, string title, string url)
        {
            const string WebBrowserId = "PluginWeb";

            form.Freeze(true);
            form.Title = title;

            try
            {
                var item = form.Items.Item(WebBrowserId);
                var browser = (WebBrowser)item.Specific;
                browser.Url = url;
                

                return;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
