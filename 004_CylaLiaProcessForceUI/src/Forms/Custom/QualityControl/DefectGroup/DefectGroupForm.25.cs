/*
 * Sets up the defect group screen for form type DORBEFEN_DefectGrp: InitializeForm freezes the
 * given form, sends any failure to the status bar and to ExceptionHandler, and in its finally
 * block makes the form visible and unfreezes it.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.UI.Forms;

    using System;

    /// <summary>
    /// Opens the defect group screen from menu entry DORBEFEN_43, gated by the Quality licence and a
    /// Standard user licence.
    /// </summary>
    [LogDetails]
    [LoadForm(
        formType: "DORBEFEN_DefectGrp", 
        formResource: "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml",
        menuPositions: new[] { "DORBEFEN_43" }, 
        requiredLicenceType: RequiredLicenceType.Quality,
        requiredUserLicenceType: RequiredLicenceType.Standard)]

    internal class DefectGroupForm : AbstractFormInitializer
    {
        // Hands the SAP Business One application object to AbstractFormInitializer; this class
        // keeps no state of its own.
        public DefectGroupForm(global::SAPbouiCOM.Application application) : base(application) { }

        [LogExceptions]
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The first argument is the fixed identifier all four screens here use for
                // initialisation errors, with e.Message passed beside it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }

        }

        internal class Controls { }

    }
}
