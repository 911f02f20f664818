/*
 * Registers the label form's initializer under form type "DORBEFEN_61" with the Extended and Basic
 * licence levels. Its setup is wrapped in a freeze that is released however initialization ends.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm(@"UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new[] { "DORBEFEN_61" }, RequiredLicenceType.Extended, RequiredLicenceType.Basic)]
    class LabelForm : AbstractFormInitializer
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
            catch (Exception ex)
            {
                // The error is shown on the status bar with its message and is not rethrown to the
                // caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
            }
            finally
            {
                // Runs on both the normal and the error path, so the freeze set above is undone.
                form.Freeze(false);
            }



        }

        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        internal class Controls
        {
        }
    }
}
