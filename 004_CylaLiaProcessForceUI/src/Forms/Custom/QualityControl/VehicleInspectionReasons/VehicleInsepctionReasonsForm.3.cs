/*
 * Sets up a vehicle inspection reasons form whose form type, XML layout, single object code and
 * two required licence types come from the LoadForm attribute. Initialization adds no setup of its
 * own between freezing the form and, in the finally block, showing and unfreezing it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using RequiredLicenceType = CylaLia.Core.Enums.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionReasons
{
    [LoadForm("DORBEFEN_VehInspRsn", @"UI/Forms/Custom/QualityControl/VehicleInspectionReasons/DORBEFEN_VehicleInspectionReasonsForm.xml", new string[] { "DORBEFEN_VIR" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.QualityControl)]
    internal class VehicleInsepctionReasonsForm : AbstractFormInitializer
    {
        public VehicleInsepctionReasonsForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // A failure is reported twice: as a status bar error keyed by a message id
                // together with the exception text, and as a registered error.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs after a failure too, so the form is always shown and never left frozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        #region UIDs

        // Empty container for control UIDs.
        internal class Controls
        {
        }

        // Groups data source UIDs, with user data sources nested inside; both classes are empty.
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }

        // Empty container for choose-from-list UIDs.
        internal class ChooseFromLists
        {
        }

        #endregion UIDs
    }
//End of class
}
//End of namespace
