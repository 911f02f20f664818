using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Binds this initializer to the DORBEFEN_Reason form type and its layout file, and lists
    /// QualityControl and Standard as the required licence types.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Standard)]
    class ReasonForm : AbstractFormInitializer
    {
        public ReasonForm(Application application) : base(application)
        {
        }

        // Runs for each new DORBEFEN_Reason form. Any exception is shown in the status bar and logged
        // instead of being thrown to the caller.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The message key is shared by all these quality-control screens, so the same
                // start-up error text appears whichever screen failed.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visible is set before the unfreeze so the screen is drawn once, in its final
                // state.
                form.Visible = true;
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

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
