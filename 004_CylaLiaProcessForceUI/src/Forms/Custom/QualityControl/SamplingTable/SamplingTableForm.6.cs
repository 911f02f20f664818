/*
 * Shows the sampling table form after freezing it. No other setup is done, and any error is shown
 * in the status bar and registered. The finally block always makes the form visible and unfreezes
 * it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Api.Documents.Planning.ProductionForecast;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Model.Constants;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.SamplingTable
{
    [LoadForm("UI/Forms/Custom/QualityControl/SamplingTable/DORBEFEN_SamplingTableForm.xml", "DORBEFEN_OSTB")]
    class SamplingTableForm : AbstractFormInitializer
    {
        public SamplingTableForm(SAPbouiCOM.Application application) : base(application)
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
                // The error is reported under the DORBEFEN_ProcessForceForm_FormInitError message
                // identifier together with the exception text, then registered separately.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form becomes visible before it is unfrozen, so it draws once in its final
                // state.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Empty placeholder; it holds only a constructor.
        /// </summary>
        internal class Controls
        {
            public Controls()
            {

            }
        }

    }
}
