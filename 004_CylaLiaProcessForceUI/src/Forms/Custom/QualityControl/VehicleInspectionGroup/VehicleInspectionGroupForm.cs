/*
 * Opens the vehicle inspection group form with a freeze-then-show pattern. Freeze(true) runs
 * inside a try, and a finally block makes the form visible and unfrozen whether or not freezing
 * threw.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SapBouiCOM = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionGroup
{
	/// <summary>
	/// Registers the form under its type id and layout file, bound to the DORBEFEN_VIG object, with
	/// both licences required.
	/// </summary>
	[LoadForm("DORBEFEN_VehInspGrp",
        "UI/Forms/Custom/QualityControl/VehicleInspectionGroup/DORBEFEN_VehicleInspectionGroupForm.xml",
        new string[] { "DORBEFEN_VIG" },
        RequiredLicenceType.ProcessForce,
        RequiredLicenceType.Basic)]
    internal class VehicleInspectionGroupForm : AbstractFormInitializer
    {
        public VehicleInspectionGroupForm(SapBouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SapBouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception e)
            {
                // The error is shown on the status bar with the shared form-init message key and
                // then registered. It is not rethrown, so control moves on to the finally block.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }


        // This class holds no members besides an empty constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
