using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using RequiredLicenceType = CylaLia.Core.DI.Database.Enums.RequiredLicenceType;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Registers the reason screen under form type "DORBEFEN_Reason", loaded from the XML layout and
    /// opened from menu entry "DORBEFEN_44". It requires a Manufacturing or a Free licence.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", @"UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Free)]
    class ReasonForm:AbstractFormInitializer

    {
        #region Constructor
        public ReasonForm(Application application):base(application){ }
        #endregion

        #region Form initialization
        /// <summary>
        /// Function that is activated while initializing the form
        /// </summary>    
        public override void InitializeForm(Form form)
        {
            try
            {
                // Keeps the form frozen so set-up changes are not redrawn one at a time.
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // A failure is shown in the status bar and also logged, so it does not stop the
                // form from opening.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs on both success and failure, which guarantees the form ends visible
                // and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        #endregion
        internal class Controls
        {
        }
        // Empty holders for user data source and choose-from-list IDs.
        internal class DataSources
        {
            internal class UserDataSources { }
        }
        internal class ChooseFromLists
        {
        }
    }
}
