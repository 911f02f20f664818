/*
 * Sets up the reason screen. The constructor passes the application to the base initializer;
 * InitializeForm freezes the form, reports any exception raised while freezing, and in every case
 * then sets it visible and unfreezes it. The nested classes have only empty constructors.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Registers the reason screen from its XML layout with menu DORBEFEN_44 and the two licence types
    /// shown.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.AbstractResponseResource, RequiredLicenceType.AbstractResourceYield)]
    internal class ReasonForm : AbstractFormInitializer
    {
        // Only forwards the application object to the base initializer.
        public ReasonForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // Freezing is the one guarded step, so the catch below handles its failure alone.
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // Puts the error on the status bar using the message key and exception text, then
                // registers it together with the exception.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The finally block runs even when freezing failed, so the form is still shown and
                // unfrozen; an exception thrown by these two calls propagates out of the method.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Controls, DataSources, UserDataSources and ChooseFromLists contain nothing but
        // constructors that do nothing.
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
