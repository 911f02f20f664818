/*
 * Runs start-up for the inspector group screen, bound by LoadForm to its form type and XML layout.
 * InitializeForm freezes the form. If the freeze fails, it reports the failure on the status bar
 * and to ExceptionHandler. It then always makes the form visible and unfreezes it.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using RequiredLicenceType = CylaLia.License.Client.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Registers form type "DORBEFEN_InspectorGrp" with its layout file and the "DORBEFEN_47" identifier
    /// under the given licence requirement.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new[] { "DORBEFEN_47" }, RequiredLicenceType.Enterprise, RequiredLicenceType.None)]
    class InspectorGroupForm : AbstractFormInitializer
    {
        // The Application goes only to the base initializer.
        public InspectorGroupForm(Application application) : base(application)
        {

        }


        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The exception message fills the single argument of the message key before the
                // error is also registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This sits in finally, so the form is shown and Freeze(false) runs even when
                // Freeze(true) threw; visibility is set before the unfreeze.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Nested in the initializer, so it is referred to as InspectorGroupForm.Controls.
        internal class Controls
        {
            public Controls()
            {

            }
        }
    }
}
