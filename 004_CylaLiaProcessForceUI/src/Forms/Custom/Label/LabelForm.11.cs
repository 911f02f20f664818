/*
 * Registers the label form under the base-features licence, with a user-defined-object minimum,
 * and points LoadForm at its XML layout. Its initialization is wrapped in a freeze and unfreeze
 * pair.
 */
using System;
using CT = RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_Label", "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, licenceType: CT.BaseFeatures, minimalBaseFormLicenceType: CT.UserDefinedObject)]
    class LabelForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public LabelForm(SAPbouiCOM.Application application) : base(application)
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

        public override void InitializeForm(SAPbouiCOM.Form form)
        {

            // Only the freeze runs inside this block. Any exception it throws is shown on the
            // status bar, using the message key and the exception text, instead of propagating to
            // the caller.
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // Runs whether the try block succeeds or fails, so an error does not leave the
                // form frozen.
                form.Freeze(false);
            }
        }
    }
}
