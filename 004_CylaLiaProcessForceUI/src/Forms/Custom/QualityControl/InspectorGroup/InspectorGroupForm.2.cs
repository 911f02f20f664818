/*
 * Binds the InspectorGroup form to its XML layout through LoadForm. InitializeForm freezes the
 * form, reports any exception, and always makes the form visible and unfrozen afterwards.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[]
    {
        "DORBEFEN_47"
    }, RequiredLicenceType.RGPLicence, RequiredLicenceType.ProcessForceLicence)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(Application application) : base(application)
        {
        }

        [PFLog(LogEverything = true)]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) is the only step inside try, so only a failure here reaches the
                // catch.
                form.Freeze(true);
            }
            catch (Exception error)
            {
                // The exception message is passed as the single argument for this status bar
                // message key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
                    error.Message
                });
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                // Placed in finally so that a failed freeze still leaves the form visible and
                // unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
