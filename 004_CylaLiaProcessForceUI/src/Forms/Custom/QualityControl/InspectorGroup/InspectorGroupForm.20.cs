/*
 * Prepares the Inspector Group form. InitializeForm freezes it and sends any exception to both the
 * status bar and the error handler. It then shows and unfreezes the form whether or not that
 * succeeded.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// The attribute pairs the form id with its XML layout, a string array entry, and the
    /// QualityControl and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Placed in finally so an exception in the try block cannot leave the form hidden
                // or frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
