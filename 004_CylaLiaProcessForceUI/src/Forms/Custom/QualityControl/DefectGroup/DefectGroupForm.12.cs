/*
 * Prepares a loaded DORBEFEN_DefectGrp form. InitializeForm freezes it, reports any error through
 * the status bar and the error handler, and then shows and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Registers this initializer for form type DORBEFEN_DefectGrp, loaded from the named XML file.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" })]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application) : base(application) { }
        [ExtremelyLongLog]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // A failed freeze is caught and logged, so opening the form still goes on.
            try
			{
                form.Freeze(true);
			}
			catch (Exception ex)
			{
				// The exception message fills the localized error text that the key names, and
				// RegisterError records it along with the exception.
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
            {
                // This runs whether or not freezing worked, so the user always sees the form and
                // it is never left frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {
        }


    }
}
