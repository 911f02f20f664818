/*
 * Sets up the vehicle-inspection-group screen. InitializeForm does no setup besides freezing the
 * form; its finally block then shows the form and unfreezes it, even when the freeze call threw.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.LicenseManagement;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionGroup
{
    /// <summary>
    /// Registered as form type DORBEFEN_VehInspGrp over the DORBEFEN_VIG object and gated by the
    /// quality-control licence; all layout comes from the XML file.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_VehInspGrp", "UI/Forms/Custom/QualityControl/VehicleInspectionGroup/DORBEFEN_VehicleInspectionGroupForm.xml", new string[] { "DORBEFEN_VIG" }, licType: RequiredLicenceType.QualityControl)]
    internal class VehicleInspectionGroupForm : AbstractFormInitializer
    {
        // Only passes the running UI application to the base initializer.
        public VehicleInspectionGroupForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // A failure first appears on the status bar under the localized key
                // DORBEFEN_ProcessForceForm_FormInitError, with the message as its argument. It is
                // then registered along with the exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs whether or not freezing failed, so the form always ends up visible and
                // responsive.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Empty holder with only a public constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        }
    }
}
