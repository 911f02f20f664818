/*
 * Opens the vehicle inspection reasons form. The form is frozen inside a try, and the finally
 * block makes it visible and unfrozen even if freezing fails, so the user still gets a shown and
 * responsive form. The method itself configures no controls, data sources or choose-from lists.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SapBouiCOM = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionReasons
{
	/// <summary>
	/// Registers the form under its type id and layout file, bound to the DORBEFEN_VIR object, and
	/// needs both the ProcessForce and Basic licences.
	/// </summary>
	[LoadForm("DORBEFEN_VehInspRsn",
        "UI/Forms/Custom/QualityControl/VehicleInspectionReasons/DORBEFEN_VehicleInspectionReasonsForm.xml",
        new string[] { "DORBEFEN_VIR" },
        RequiredLicenceType.ProcessForce,
        RequiredLicenceType.Basic)]
    internal class VehicleInsepctionReasonsForm : AbstractFormInitializer
    {
        public VehicleInsepctionReasonsForm(SapBouiCOM.Application application) : base(application)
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
                // A failure is reported on the status bar under the shared init-error key and then
                // registered, and nothing is rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Visible is set before Freeze(false), so the form is unfrozen only after it is
                // shown.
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

        // DataSources, its nested UserDataSources and ChooseFromLists declare only empty
        // constructors.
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
