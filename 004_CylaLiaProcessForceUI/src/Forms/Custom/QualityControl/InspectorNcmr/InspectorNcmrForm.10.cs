/*
 * Prepares the form bound to DORBEFEN_InsNcmr and its XML layout by freezing it inside a try. The
 * finally block shows the form and lifts the freeze whether or not freezing succeeded. Errors from
 * freezing go to the status bar and the shared exception handler, and the catch block does not
 * rethrow them.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.GenericForms;
using CylaLia.Core.UI.Tools;

// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorNcmr
{
    /// <summary>
    /// The attribute pairs the form type string with its layout file, a one-element string array,
    /// and both the ProductionOrder and QualityControl licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InsNcmr", "UI/Forms/Custom/QualityControl/InspectorNcmr/DORBEFEN_InspectorNcmrForm.xml", new[] { "DORBEFEN_4" }, RequiredLicenceType.ProductionOrder, RequiredLicenceType.QualityControl)]
    class InspectorNcmrForm : AbstractFormInitializer
    {
        public InspectorNcmrForm(SAPbouiCOM.Application application)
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
                form.Visible = true;
                form.Freeze(false);
            }
        }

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
