/*
 * Sets up the Reason window of the SAP Business One client when the framework loads it through the
 * LoadForm attribute. InitializeForm freezes the form, sends a failure of that call to the status
 * bar and the shared exception handler, and then shows and unfreezes the window.
 */
using System;
using CylaLia.Core.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Navigation;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Reason
{
    /// <summary>
    /// Binds "DORBEFEN_Reason" to its layout file and the "DORBEFEN_44" entry; loading only happens when
    /// both licence types are present.
    /// </summary>
    [LoadForm("DORBEFEN_Reason", "UI/Forms/Custom/QualityControl/Reason/DORBEFEN_ReasonForm.xml", new string[] { "DORBEFEN_44" }, RequiredLicenceType.UserDefinedForms, RequiredLicenceType.ProductionOrder)]
    internal class ReasonForm : AbstractFormInitializer
    {
        // Holds no state; the application object is simply passed to the base initializer.
        public ReasonForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        /// <inheritdoc cref="AbstractFormInitializer" />
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Stops redraw while the form is prepared; only this call is covered by the catch.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Displays the translated error text plus the exception message, then registers
                // the same error with the central handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Reached after success and after a caught error, so the window always ends up
                // shown with the freeze released.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Empty, as are the data source and choose-from-list classes that follow.
        internal class Controls
        {
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
            }
        }
        internal class ChooseFromLists
        {
        }
    }
}
