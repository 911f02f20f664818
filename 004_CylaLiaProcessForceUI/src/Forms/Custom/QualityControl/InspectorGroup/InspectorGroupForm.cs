/*
 * Handles start-up for the inspector group form type in the attribute. InitializeForm wraps a
 * single Freeze(true) in try, catch and finally. On failure it shows the error text on the status
 * bar and registers it, without rethrowing. It then makes the form visible and releases the
 * freeze.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Ties form type "DORBEFEN_InspectorGrp" to its XML layout and menu entry "DORBEFEN_47"; both Add
    /// and Update licence types are listed.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", @"UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.Add, RequiredLicenceType.Update)]

    class InspectorGroupForm : AbstractFormInitializer
    {

        public InspectorGroupForm(SAPbouiCOM.Application application) : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                // The exception message fills the status-bar message key. Execution then continues
                // into the finally block, not back out to the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The visibility and unfreeze run unconditionally, so the freeze set above is
                // always undone.
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
