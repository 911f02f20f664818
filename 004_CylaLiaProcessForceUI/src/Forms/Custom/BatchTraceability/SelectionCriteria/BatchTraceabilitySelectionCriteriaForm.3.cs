/*
 * Initializes the batch traceability selection criteria form by freezing it, then always making it
 * visible and unfrozen. Any exception is reported to both the status bar and the error handler.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.SelectionCriteria
{
    using System;

    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;

    /// <summary>
    /// Opened for the DORBEFEN_BTCr form type, gated by the Traceability and Administrator licence
    /// types.
    /// </summary>
    [LoadForm(
        @"UI/Forms/Custom/BatchTraceability/SelectionCriteria/DORBEFEN_BatchTraceabilitySelectionCriteriaForm.xml",
        new[] { "DORBEFEN_BTCr" },
        RequiredLicenceType.Traceability,
        RequiredLicenceType.Administrator)]
    internal class BatchTraceabilitySelectionCriteriaForm : AbstractFormInitializer
    {
        public BatchTraceabilitySelectionCriteriaForm(Application application)
            : base(application)
        {
        }

        // Only the Freeze call is inside try, and the finally block runs whether or not it fails.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error goes to the status bar under the shared form-init message key and is
                // also registered with the exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
            public Controls() { }
        }

        internal class DataSources
        {
            public DataSources() { }

            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
    }
}
