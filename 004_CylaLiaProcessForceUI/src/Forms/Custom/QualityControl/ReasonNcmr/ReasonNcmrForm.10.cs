/*
 * Initializes the DORBEFEN_ReasonNcmr form by freezing it, then showing and unfreezing it in a
 * finally block. A failure to freeze is shown on the status bar and logged through the shared
 * exception handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.GenericForms;
using CylaLia.Core.UI.Tools;

// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new[] { "DORBEFEN_5" }, RequiredLicenceType.ProductionOrder, RequiredLicenceType.QualityControl)]
    class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Visible is set before Freeze(false), so the form is shown while it is still
                // frozen and the freeze is released afterwards.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Controls, DataSources and ChooseFromLists hold no members in this form.
        internal class Controls
        {
        }

        #region DataSources
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
        #endregion

        #region ChooseFromLists
        internal class ChooseFromLists
        {
        }
        #endregion
    }
}
