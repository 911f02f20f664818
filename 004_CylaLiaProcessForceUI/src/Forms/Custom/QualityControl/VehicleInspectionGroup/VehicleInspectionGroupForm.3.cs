/*
 * Sets up a vehicle inspection group form whose form type, XML layout, single object code and two
 * required licence types come from the LoadForm attribute. Initialization adds no setup of its own
 * between freezing the form and, in the finally block, showing and unfreezing it.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using RequiredLicenceType = CylaLia.Core.Enums.RequiredLicenceType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionGroup
{
    [LoadForm("DORBEFEN_VehInspGrp", @"UI/Forms/Custom/QualityControl/VehicleInspectionGroup/DORBEFEN_VehicleInspectionGroupForm.xml", new string[] { "DORBEFEN_VIG" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.QualityControl)]
    internal class VehicleInspectionGroupForm : AbstractFormInitializer
    {
        public VehicleInspectionGroupForm(SAPbouiCOM.Application application) : base(application)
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

        #endregion UIDs
    }
//End of class
}
//End of namespace
