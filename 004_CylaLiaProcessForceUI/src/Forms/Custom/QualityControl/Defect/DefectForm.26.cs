/*
 * Sets up the defect screen: LoadForm binds form type DORBEFEN_Defect to its XML layout, and
 * InitializeForm freezes the form it receives, reports a failure to the status bar and the
 * exception handler, then, whether or not freezing failed, shows and unfreezes it.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.UI.Forms;

    using System;

    /// <summary>
    /// Opens the defect screen from menu entry DORBEFEN_42, only when both the Quality licence and a
    /// Standard user licence are held.
    /// </summary>
    [LogDetails]
    [LoadForm(
        formType: "DORBEFEN_Defect", 
        formResource: "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml",
        menuPositions: new[] { "DORBEFEN_42" }, 
        requiredLicenceType: RequiredLicenceType.Quality,
        requiredUserLicenceType: RequiredLicenceType.Standard)]

    internal class DefectForm : AbstractFormInitializer
    {
        public DefectForm(global::SAPbouiCOM.Application application) : base(application) { }

        [LogExceptions]
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                // Freeze(true) suspends redrawing; the finally block pairs it with Freeze(false)
                // so the form is not left frozen.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs even when Freeze threw, so the screen still appears; an exception thrown
                // here is not caught and skips Freeze(false).
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls { }
        internal class DataSources
        {
            internal class UserDataSources { }
        }
        internal class ChooseFromLists { }

    }
}
