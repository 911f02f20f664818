/*
 * Registers the label form, which unlike the other custom forms is allowed under the labels
 * licence and the ProcessForce light licence. InitializeForm freezes the form and unfreezes it in
 * a finally block, with any error shown on the status bar under the generic form-init message key.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using PostSharp.Patterns.Diagnostics;

using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    /// <summary>
    /// LABELS takes the place of PROCESS_FORCE here, so the full ProcessForce licence is not one of
    /// the two types listed.
    /// </summary>
    [LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.LABELS, RequiredLicenceType.PROCESS_FORCE_LIGHT)]
    internal class LabelForm : AbstractFormInitializer
    {
        [Log(AttributeExclude = true)]
        public LabelForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // This call is the whole try body, so the catch only sees errors from freezing
                // itself.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Runs even when Freeze(true) threw, so the form is never left frozen by this
                // method.
                form.Freeze(false);
            }
        }

        [Log(AttributeExclude = true)]
        internal class Controls
        {
        }

        [Log(AttributeExclude = true)]
        internal class DataSources
        {
            [Log(AttributeExclude = true)]
            internal class UserDataSources
            {
            }
        }
    }
}
