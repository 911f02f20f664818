/*
 * Runs the start-up step for the defect group form type named in the attribute. The form is frozen
 * inside a try block. Any exception is shown on the status bar and logged through
 * ExceptionHandler, and the finally block always shows and unfreezes the form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Ties form type "DORBEFEN_DefectGrp" to its XML layout and menu entry "DORBEFEN_43", listing Add
    /// and Update licence types.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", @"UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.Add, RequiredLicenceType.Update)]

    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application) : base(application)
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
                // Only the Freeze call is guarded, so this handles that call's failure alone. The
                // exception message is passed as the message key's one argument.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // This runs after both success and failure, so a failed freeze still leaves a
                // visible, unfrozen form.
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
