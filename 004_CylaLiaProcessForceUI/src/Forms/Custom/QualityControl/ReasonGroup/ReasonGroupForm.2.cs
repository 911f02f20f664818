/*
 * Binds the ReasonGroup form to its XML layout and licence types. InitializeForm freezes the form,
 * reports any exception on the status bar and to the error handler, and finally shows and
 * unfreezes the form in every case.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[]
    {
        "DORBEFEN_45"
    }, RequiredLicenceType.RGPLicence, RequiredLicenceType.ProcessForceLicence)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(Application application) : base(application)
        {
        }

        [PFLog(LogEverything = true)]
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception error)
            {
                // Shows the exception message to the user through a message key, before the error
                // is registered below.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
                    error.Message
                });
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                // Runs in finally so the Freeze(true) above is always matched by Freeze(false) and
                // the form is always shown.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
