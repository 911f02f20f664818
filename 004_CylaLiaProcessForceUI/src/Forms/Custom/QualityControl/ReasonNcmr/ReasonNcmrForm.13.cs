/*
 * Prepares a loaded DORBEFEN_ReasonNcmr form. InitializeForm freezes it and reports any failure
 * through the status bar and the error handler, then always shows and unfreezes it. The nested
 * classes have no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Diagnostics.Contexts;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Registers this initializer for form type DORBEFEN_ReasonNcmr, loaded from the named XML file
    /// with the given string array.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" })]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(SAPbouiCOM.Application application) : base(application) { }
        [ExtremelyLongLog]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Only Freeze is guarded, so an error there is reported and not sent on to whatever
            // opens the form.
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
                // This runs on success and on failure, so the form ends up visible and unfrozen
                // either way.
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
