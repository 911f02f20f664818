/*
 * Runs start-up for the reason group screen, bound by LoadForm to its form type and XML layout.
 * InitializeForm freezes the form and sends any failure to the status bar and ExceptionHandler.
 * The finally block then shows the form and unfreezes it on every path.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using RequiredLicenceType = CylaLia.License.Client.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Registers form type "DORBEFEN_ReasonGrp" with its layout file and the "DORBEFEN_45" identifier
    /// under the given licence requirement.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new[] { "DORBEFEN_45" }, RequiredLicenceType.Enterprise, RequiredLicenceType.None)]
    class ReasonGroupForm : AbstractFormInitializer
    {
        // The Application is handed to the base initializer unchanged.
        public ReasonGroupForm(Application application) : base(application)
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
                // The exception message fills the message key's one argument; ExceptionHandler
                // then gets the message and the exception itself.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // This runs after success or failure alike, so the form is made visible and
                // Freeze(false) follows.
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
