/*
 * Prepares a loaded DORBEFEN_Defect form. InitializeForm freezes it and reports any failure
 * through the status bar and the error handler, then always shows and unfreezes it. The nested
 * classes have no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Registers this initializer for form type DORBEFEN_Defect, built from the XML file named here,
    /// with the extra string array passed to the loader.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" })]
    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(SAPbouiCOM.Application application) : base(application) { }
        [ExtremelyLongLog]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Only the freeze call is inside the try, so a failure there is reported with its
            // message and not thrown to the caller.
            try
			{
                form.Freeze(true);
			}
			catch (Exception ex)
			{
				StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
				CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
            {
                // This runs after an error as well, so the form is still shown and Freeze(false)
                // follows every Freeze(true).
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {
        }
        internal class DataSources
        {
            internal class UserDataSources
            { }
        }
        internal class ChooseFromLists
        {
        }
    }
}
