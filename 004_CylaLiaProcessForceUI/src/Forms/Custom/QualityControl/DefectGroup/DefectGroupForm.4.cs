/*
 * Prepares the defect group screen named in the attribute. InitializeForm freezes the form and, in
 * a finally block, makes it visible and unfreezes it. An exception from freezing is shown on the
 * status bar with its message and registered through the error handler, and the form opens anyway.
 */
using SAPbouiCOM;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    /// <summary>
    /// Registers the defect group screen under form type "DORBEFEN_DefectGrp"; opening requires either
    /// listed licence type.
    /// </summary>
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new string[] { "DORBEFEN_43" }, RequiredLicenceType.lic_PPPlus, RequiredLicenceType.lic_PP)]
    internal class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application)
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
                // The exception text is the only argument passed along with the message key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { exc.Message });
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                form.Visible = true;
                form.Freeze(false);
            }
        }
        internal class Controls
        {
        }
    }
}
