/*
 * Prepares the Reason Group window of the SAP Business One client once the LoadForm attribute has
 * it loaded. Its single step freezes the form, reports a failure of that call, and then shows and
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonGroup
{
    /// <summary>
    /// Binds "DORBEFEN_ReasonGrp" to its layout file and the "DORBEFEN_45" entry, gated on both licence
    /// types.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonGrp", "UI/Forms/Custom/QualityControl/ReasonGroup/DORBEFEN_ReasonGroupForm.xml", new string[] { "DORBEFEN_45" }, RequiredLicenceType.UserDefinedForms, RequiredLicenceType.ProductionOrder)]
    internal class ReasonGroupForm : AbstractFormInitializer
    {
        public ReasonGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        /// <inheritdoc cref="AbstractFormInitializer" />
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Suspends redraw; a failure of this call is the only one caught below.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Translated error text goes to the status bar with the exception message, and the
                // error goes to the central handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on both paths, so the window is made visible and the earlier freeze is
                // undone.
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
