/*
 * Sets up the vehicle-inspection-reasons screen. InitializeForm does no setup besides freezing the
 * form; in its finally block it shows and unfreezes the form, even if freezing failed. The nested
 * classes hold no members.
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
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionReasons
{

    /// <summary>
    /// Registered as form type DORBEFEN_VehInspRsn over the DORBEFEN_VIR object and loaded only under a
    /// quality-control licence; the screen layout comes entirely from the XML file, so there is
    /// nothing to set in code.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_VehInspRsn", "UI/Forms/Custom/QualityControl/VehicleInspectionReasons/DORBEFEN_VehicleInspectionReasonsForm.xml", new string[] { "DORBEFEN_VIR" }, licType: RequiredLicenceType.QualityControl)]
    internal class VehicleInsepctionReasonsForm : AbstractFormInitializer
    {
        // Only passes the running UI application to the base initializer.
        public VehicleInsepctionReasonsForm(SAPbouiCOM.Application application) : base(application) { }

        // Freeze and unfreeze bracket a body that does no setup. A layout change added later
        // between them would not be redrawn until the final Freeze(false).
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // A failure shows the localized DORBEFEN_ProcessForceForm_FormInitError message on
                // the status bar, with the exception text filled in. It is then registered with
                // the exception, so the user and the error log both learn of it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and failure alike; without it, a failed freeze would leave the
                // form hidden.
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

        // Holds only an empty nested UserDataSources class, so no data-source IDs are defined
        // here.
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

        // Empty holder with only a public constructor.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
