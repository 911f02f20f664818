/*
 * Shows the vehicle inspection reasons form: it freezes it, then always makes it visible and
 * unfreezes it in finally. A failure is shown in the status bar under a fixed message identifier
 * and also registered.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Api.Documents.Planning.ProductionForecast;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.VehicleInspectionReasons
{
    [LoadForm("UI/Forms/Custom/QualityControl/VehicleInspectionReasons/DORBEFEN_VehicleInspectionReasonsForm.xml", "DORBEFEN_VIR")]
    class VehicleInsepctionReasonsForm : AbstractFormInitializer
    {
        public VehicleInsepctionReasonsForm(SAPbouiCOM.Application application) : base(application)
        {

        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Freezing is the only setup step; the finally block reverses it.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Visibility is set before unfreezing, so the form appears once with its final
                // layout.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Controls, DataSources with its nested UserDataSources, and ChooseFromLists are empty
        /// grouping classes with only a constructor.
        /// </summary>
        internal class Controls
        {
            public Controls()
            {

            }
        }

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
