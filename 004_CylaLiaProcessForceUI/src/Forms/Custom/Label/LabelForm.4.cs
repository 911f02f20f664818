/*
 * Declares the label form, loaded from its XML layout under the labels and standard licence types.
 * Its setup only freezes the form and then unfreezes it, and any error is shown on the status bar.
 */
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm("DORBEFEN_Label", @"UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new[] { "DORBEFEN_61" }, RequiredLicenceType.Labels, RequiredLicenceType.Standard)]
    internal class LabelForm : Core.UI.Forms.AbstractFormInitializer
    {
        public LabelForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Runs whether or not Freeze(true) threw, so this method never leaves the form
                // frozen.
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
