/*
 * Registers the form with uid DORBEFEN_Label against its XML layout, the string id DORBEFEN_61 and
 * the PF_Labels and PF_Base licence types. InitializeForm freezes the form and then unfreezes it,
 * and it reports any error on the status bar.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Label
{
    [LoadForm(uid: "DORBEFEN_Label", xmlFile: "UI/Forms/Custom/Label/DORBEFEN_LabelForm.xml", new string[] { "DORBEFEN_61" }, RequiredLicenceType.PF_Labels, RequiredLicenceType.PF_Base)]
    internal class LabelForm : AbstractFormInitializer
    {
        public LabelForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Nothing runs between freezing and unfreezing, so the only calls that can fail
                // are the two Freeze calls.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // This uses the shared ProcessForce message key, not a form-specific one, and
                // passes the exception text along.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
            }
            finally
            {
                // This runs in finally, so the form is unfrozen even when Freeze(true) throws and
                // the error has already been shown.
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }
    }
}
