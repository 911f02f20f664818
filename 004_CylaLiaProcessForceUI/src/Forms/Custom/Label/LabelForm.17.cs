/*
 * Form initializer for the label layout under menu ID DORBEFEN_61, requiring the ProcessForce
 * licence type; initialization freezes the form, then unfreezes it, and reports any exception on
 * the status bar.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm("UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.None)]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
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
                // Reports the error through the message key
                // DORBEFEN_ProcessForceForm_FormInitError with the exception text, so the
                // exception does not reach the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
            }
            finally
            {
                // Runs even when Freeze(true) throws, so the form is not left frozen.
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
    }
}
