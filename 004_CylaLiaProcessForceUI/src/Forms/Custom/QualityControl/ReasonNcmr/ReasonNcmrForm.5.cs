/*
 * Sets up the non-conformance reason screen that the attribute binds to a form type, layout file,
 * id and licences. InitializeForm freezes the form and turns any exception from that into a status
 * bar message plus a registered error. Then, whatever happened, it sets the form visible and calls
 * Freeze(false).
 */
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.ReasonNcmr
{
    /// <summary>
    /// Registers the non-conformance reason screen under form type "DORBEFEN_ReasonNcmr", loaded from
    /// this layout file; either listed licence type allows it.
    /// </summary>
    [LoadForm("DORBEFEN_ReasonNcmr", "UI/Forms/Custom/QualityControl/ReasonNcmr/DORBEFEN_ReasonNcmrForm.xml", new string[] { "DORBEFEN_5" }, RequiredLicenceType.lic_PPPlus, RequiredLicenceType.lic_PP)]
    internal class ReasonNcmrForm : AbstractFormInitializer
    {
        // Passes the application straight to the base initializer.
        public ReasonNcmrForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // Visible is set while the form is still frozen, and Freeze(false) comes last, so
                // showing the form goes together with lifting the earlier freeze.
                form.Visible = true;
                form.Freeze(false);
            }
        }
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
