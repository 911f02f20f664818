/*
 * Initializes the reason groups screen, tied to form type DORBEFEN_80 and the BasicProduction
 * licence level. Its initialization freezes the form, reports any exception from that step on the
 * status bar, and unfreezes the form in finally on every path.
 */
using CylaLia.Core.ServiceLocation;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using System;
using System.Runtime.CompilerServices;
using CylaLia.Core.UI.Enums;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Reasons.DTO;
using CylaLia.ProcessForce.Repository.Reasons;
using CylaLia.ProcessForce.UI.Forms.UDOForm;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Forms.MatrixFormComponent;
using CylaLia.ProcessForce.API.Reasons;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ReasonGroups
{
    /// <summary>
    /// Binds this initializer to layout file ReasonGroupsForm.xml under form type DORBEFEN_80,
    /// available only with the BasicProduction licence level.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ReasonGroups/ReasonGroupsForm.xml", new string[] { "DORBEFEN_80" }, RequiredLicenceType.BasicProduction)]
    class ReasonGroupsForm : AbstractFormInitializer
    {
        public ReasonGroupsForm(Application application) : base(application)
        {
        }
        // Only Freeze(true) runs inside try, so a failure to freeze is the only error this method
        // can report.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user on the status bar, not thrown, so callers of
                // InitializeForm see no exception from the freeze.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // A finally block guarantees the matching unfreeze, including after the catch has
                // run.
                form.Freeze(false);
            }
        }
    }
}
