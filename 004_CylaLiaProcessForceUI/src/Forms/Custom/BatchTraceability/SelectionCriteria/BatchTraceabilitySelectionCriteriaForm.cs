/*
 * Sets up the batch traceability selection criteria form when it opens. The form is frozen, and
 * the finally block then makes it visible and unfreezes it, whether or not the freeze succeeded. A
 * failure while freezing is shown on the status bar with the exception message and is also
 * registered with the shared exception handler. The nested Controls, DataSources and
 * ChooseFromLists classes have only empty constructors.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BatchTraceability.SelectionCriteria
{
    /// <summary>
    /// Registers this initializer for form type "DORBEFEN_BTCr", loaded from the given XML layout; the
    /// two licence types passed here decide whether the form may open.
    /// </summary>
    [LoadForm("DORBEFEN_BTCr", "UI/Forms/Custom/BatchTraceability/SelectionCriteria/DORBEFEN_BatchTraceabilitySelectionCriteriaForm.xml", new string[1] { "DORBEFEN_BTCr" }, RequiredLicenceType.ProFinalApplicationPlugin, RequiredLicenceType.Basic)]
    internal class BatchTraceabilitySelectionCriteriaForm : AbstractFormInitializer
    {
        public BatchTraceabilitySelectionCriteriaForm(Application application) : base(application)
        {
        }

        // Because visibility and unfreezing sit in finally, a throwing Freeze still leaves the
        // form shown and unfrozen rather than hidden.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The exception message is passed as the only format argument for the message key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[1] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Holds nothing beyond a public parameterless constructor.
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
