/*
 * Sets up one form, registered through the attribute with a form type string, an XML layout path,
 * a one-element string array, a licence type and a single-session kind. Initialization freezes the
 * form first, reports any exception through the status bar and the exception handler without
 * rethrowing, and ends in a finally block by showing the form and lifting the freeze.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Attributes;

    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" }, RequiredLicenceType.ProductionControl, SessionKind.Single)]
    class ReasonNcmrForm : AbstractFormInitializer
    {
        // Hands the application object to the base class; this initializer holds no fields of its
        // own.
        public ReasonNcmrForm(SAPbouiCOM.Application application) : base(application)
        {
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

            #region FormDataSources
            #endregion FormDataSources

            #region UserDataSources
            #endregion UserDataSources

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                #region UserDefinedColumns
                #endregion UserDefinedColumns
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                // Runs after the status bar message, so the user is told first and the handler
                // then receives the message together with the full exception.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
