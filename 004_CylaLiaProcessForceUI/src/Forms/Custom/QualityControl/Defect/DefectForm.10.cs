/*
 * Sets up a form loaded from an XML layout by freezing it, then showing and unfreezing it. A
 * failure while freezing is reported on the status bar and to the shared exception handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.GenericForms;
using CylaLia.Core.UI.Tools;

// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new[] { "DORBEFEN_42" }, RequiredLicenceType.ProductionOrder, RequiredLicenceType.QualityControl)]
    class DefectForm : AbstractFormInitializer
    {
        public DefectForm(SAPbouiCOM.Application application)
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
                // The finally block runs whether or not freezing failed, so the form is always
                // shown and Freeze(false) is still called. An exception thrown here is not caught.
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
