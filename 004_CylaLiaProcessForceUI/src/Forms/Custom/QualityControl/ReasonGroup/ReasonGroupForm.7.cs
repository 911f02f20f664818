/*
 * Registers the reason group form with LoadForm. Its InitializeForm freezes the form, sends any
 * exception to the status bar and to ExceptionHandler.RegisterError, and then shows and unfreezes
 * the form in a finally block. The nested Controls class is empty.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using System;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// The arguments are the form identifier, the XML layout path, a single-element string array
    /// and the two required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs after either the try block or the catch block, so a failed Freeze does
                // not leave the form hidden.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
