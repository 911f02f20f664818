/*
 * Sets up the Reason-independent Inspector window of the SAP Business One client once the
 * framework loads it through the LoadForm attribute. InitializeForm freezes the form, reports a
 * failure of that call, and then shows and unfreezes the window.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Inspector
{
    /// <summary>
    /// Binds "DORBEFEN_Inspector" to its layout file and the "DORBEFEN_46" entry; the window only loads
    /// when both licence types are present.
    /// </summary>
    [LoadForm("DORBEFEN_Inspector", "UI/Forms/Custom/QualityControl/Inspector/DORBEFEN_InspectorForm.xml", new string[] { "DORBEFEN_46" }, RequiredLicenceType.UserDefinedForms, RequiredLicenceType.ProductionOrder)]
    internal class InspectorForm : AbstractFormInitializer
    {
        // Keeps no state of its own; the application object only goes to the base initializer.
        public InspectorForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        /// <inheritdoc cref="AbstractFormInitializer" />
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Suspends redraw during setup; this is the only call the catch below guards.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Shows the translated error text with the exception message as detail, then hands
                // the same error to the central handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and after a caught error alike, so both paths end with the
                // window visible and the earlier freeze undone.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares no members, and neither do the two classes after it.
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
