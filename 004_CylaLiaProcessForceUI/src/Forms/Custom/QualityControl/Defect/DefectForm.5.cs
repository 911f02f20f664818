/*
 * Opens the defect screen for the attribute's form type, layout file, id and licence types, and
 * InitializeForm freezes the form, then shows and unfreezes it. A failure while freezing is sent
 * to the status bar and to the error handler, not thrown to the caller.
 */
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.Defect
{
    /// <summary>
    /// Registers the defect screen under form type "DORBEFEN_Defect", loaded from this layout file;
    /// either listed licence type allows opening it.
    /// </summary>
    [LoadForm("DORBEFEN_Defect", "UI/Forms/Custom/QualityControl/Defect/DORBEFEN_DefectForm.xml", new string[] { "DORBEFEN_42" }, RequiredLicenceType.lic_PPPlus, RequiredLicenceType.lic_PP)]
    internal class DefectForm : AbstractFormInitializer
    {
        // Only forwards the application to the base class.
        public DefectForm(SAPbouiCOM.Application application)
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
                // The finally block runs even when Freeze(true) failed, so the screen still
                // becomes visible and the earlier freeze call gets its matching Freeze(false).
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
