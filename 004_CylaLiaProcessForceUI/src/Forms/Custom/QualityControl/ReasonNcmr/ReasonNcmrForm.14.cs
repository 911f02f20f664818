/*
 * Initializes the reason NCMR form with one sequence: freeze the form, and then in a finally block
 * show it and unfreeze it. An exception from freezing is reported to the user and registered with
 * the exception handler, but the form still appears. The constructor only passes the application
 * to the base class.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Registers form type DORBEFEN_ReasonNcmr against its XML layout, restricted to the listed
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml",
        new string[] { "DORBEFEN_5" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Corporate_PLUS)]
    class ReasonNcmrForm : AbstractFormInitializer
    {
        public ReasonNcmrForm(Application application) : base(application)
        {
        }

        // Because both steps in finally run on every path, the form cannot stay frozen even when
        // the try block fails.
        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The message key is the same one used by the sibling form initializers; the
                // exception text is appended to it.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                // Releases the freeze set on entry to InitializeForm.
                form.Freeze(false);
            }
        }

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
