/*
 * Prepares the Inspector Group window of the SAP Business One client when the LoadForm attribute
 * has it loaded. Its one step freezes the form, reports a failure of that call, and then shows and
 * unfreezes the window.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.InspectorGroup
{
    /// <summary>
    /// Binds "DORBEFEN_InspectorGrp" to its layout file and the "DORBEFEN_47" entry, gated on both
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_InspectorGrp", "UI/Forms/Custom/QualityControl/InspectorGroup/DORBEFEN_InspectorGroupForm.xml", new string[] { "DORBEFEN_47" }, RequiredLicenceType.UserDefinedForms, RequiredLicenceType.ProductionOrder)]
    internal class InspectorGroupForm : AbstractFormInitializer
    {
        public InspectorGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        /// <inheritdoc cref="AbstractFormInitializer" />
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Suspends redraw; a failure here is the only one the catch below handles.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The translation key picks the user-facing text, with the exception message as
                // detail; the error is also registered centrally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Executes whether or not freezing failed, so the window is shown and redraw is
                // resumed on both paths.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        // Declares no members.
        internal class Controls
        {
        }
    }
}
