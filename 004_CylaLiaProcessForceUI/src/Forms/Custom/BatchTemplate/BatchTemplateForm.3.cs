/*
 * Prepares a freshly opened batch template form by drawing with pane 1 showing and adding
 * user-defined fields taken from an empty batch template document built by the factory. It then
 * seeds default date formats and counters into the header data source and finally clicks item Dst.
 * Any failure is reported on the status bar, and the freeze is always released.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Windows;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Objects;
using CylaLia.ProcessForce.API.Documents.BatchTemplate;
using CylaLia.ProcessForce.API.Grid;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Query;
using CylaLia.ProcessForce.API.Shortcuts;
using CylaLia.ProcessForce.Resources.Languages;
using CylaLia.ProcessForce.UI.Docks.SideBox;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTemplate
{
    [LoadForm("UI/Forms/Custom/BatchTemplate/DORBEFEN_BatchTemplateForm.xml", new string[1] { "DORBEFEN_68" }, RequiredLicenceType.Manufacturing)]
    partial class BatchTemplateForm : AbstractFormInitializer
    {
        public BatchTemplateForm(Application application) : base(application)
        {

        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing stops redrawing while many changes are made, and the finally block
                // unfreezes even when a step throws, so the form is never left frozen.
                form.Freeze(true);
                form.PaneLevel = 1;
                ProcessForce.API.UI.Tools.UDFInitializator.InitializeUserFields((IUDOBean)(Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.OBatchTemplate) as IBatchTemplate), ref form);
                DBDataSource dT = form.DataSources.DBDataSources.Item("@DORBEFEN_OBTM");
                // Row 0 is the single header record of @DORBEFEN_OBTM, and both the main and
                // supplier settings get the same defaults: date format yyyy-MM-dd and counter 0.
                dT.SetValue("U_DateFormat", 0, "yyyy-MM-dd");
                dT.SetValue("U_Counter", 0, "0");
                dT.SetValue("U_SuppDateFormat", 0, "yyyy-MM-dd");
                dT.SetValue("U_SuppCounter", 0, "0");
                // The click comes last, so it runs only after the defaults are in the data source.
                form.Items.Item("Dst").Click();
            }
            catch (Exception ex)
            {
                // The exception is shown with its message and not rethrown, so the form still
                // opens with whatever steps had completed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_BatchTemplate_FormInitError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
