/*
 * Sets up the inspector screen for form type DORBEFEN_InsNcmr, with its layout loaded from the XML
 * resource named in LoadForm; InitializeForm freezes the passed form, reports any exception from
 * that step without rethrowing it, and finally shows and unfreezes the form.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    using PostSharp.Patterns.Diagnostics;

    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.UI.Forms;

    using System;

    /// <summary>
    /// Opens the inspector screen from menu entry DORBEFEN_4; both the Quality licence and a Standard
    /// user licence are required.
    /// </summary>
    [LogDetails]
    [LoadForm(
        formType: "DORBEFEN_InsNcmr", 
        formResource: "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml",
        menuPositions: new[] { "DORBEFEN_4" }, 
        requiredLicenceType: RequiredLicenceType.Quality,
        requiredUserLicenceType: RequiredLicenceType.Standard)]

    internal class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(global::SAPbouiCOM.Application application) : base(application) { }

        [LogExceptions]
        public override void InitializeForm(global::SAPbouiCOM.Form form)
        {
            try
            {
                // Only this call is guarded by the catch, so a failure here is reported and then
                // display continues.
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Visible is set while the form is still frozen; Freeze(false) afterwards lets it
                // redraw with the form already shown.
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
