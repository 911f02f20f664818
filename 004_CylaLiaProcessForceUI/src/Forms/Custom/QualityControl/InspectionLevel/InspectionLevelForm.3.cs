/*
 * Sets up the inspection level form when it opens: it freezes the form, reports any failure, and
 * then shows and unfreezes it.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// Binds form type DORBEFEN_InspectionLvl to its XML layout and the DORBEFEN_OILV object, and
    /// requires the QualityControl and Standard licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InspectionLvl", "UI/Forms/Custom/QualityControl/InspectionLevel/DORBEFEN_InspectionLevelForm.xml", new[] { "DORBEFEN_OILV" }, global::RequiredLicenceType.QualityControl, global::RequiredLicenceType.Standard)]
    internal class InspectionLevelForm : AbstractFormInitializer
    {
        public InspectionLevelForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Only Freeze can throw inside this try block, so the catch reports just that
                // failure, first on the status bar under a message key and then to the shared
                // exception handler.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // This sits in finally, so the form is made visible and unfrozen even when
                // freezing failed.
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
