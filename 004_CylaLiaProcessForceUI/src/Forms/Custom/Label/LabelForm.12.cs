/*
 * Initializes a form that its LoadForm attribute ties to an XML layout path, a one-element string
 * array and Extended and Any licence values, freezing and then unfreezing the form inside a
 * guarded block.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm("DORBEFEN_Label", @"UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new[] { "DORBEFEN_61" }, RequiredLicenceType.Extended, RequiredLicenceType.Any)]
    class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
        {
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

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freeze(true) suspends redrawing, but nothing runs between this call and the
                // unfreeze.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Any exception, including one from Freeze(true), is shown on the status bar by
                // message key together with its text, and is not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // This runs on success and on failure, so the form is not left frozen. An
                // exception thrown here is not caught.
                form.Freeze(false);
            }
        }
    }
}
