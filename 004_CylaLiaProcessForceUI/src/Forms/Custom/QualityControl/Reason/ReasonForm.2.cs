/*
 * Registers the Reason form with its XML layout and licence requirements through the LoadForm
 * attribute. During InitializeForm the form is frozen, and any exception is both shown on the
 * status bar and registered. The finally block then always makes the form visible and unfreezes
 * it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Besides the type string and layout path, this passes one entry in the string array and
    /// requires both licence types listed.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[]
    {
        "DORBEFEN_44"
    }, RequiredLicenceType.RGPLicence, RequiredLicenceType.ProcessForceLicence)]
    internal class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(Application application) : base(application)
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[]
                {
                    error.Message
                });
                // Registration is extra to the status bar message shown above, so the error is
                // reported in two places.
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
            finally
            {
                // Visible and Freeze(false) run whether or not the try block succeeded.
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
            {
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
