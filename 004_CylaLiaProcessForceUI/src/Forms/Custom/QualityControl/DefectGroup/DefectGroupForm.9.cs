/*
 * Gives the form registered as DORBEFEN_DefectGrp a minimal initializer: it freezes the SAP
 * Business One form, then in a finally block makes it visible and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.GenericForms;
using CylaLia.Core.UI.Tools;

// ReSharper disable InconsistentNaming

namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.DefectGroup
{
    [LoadForm("DORBEFEN_DefectGrp", "UI/Forms/Custom/QualityControl/DefectGroup/DORBEFEN_DefectGroupForm.xml", new[] { "DORBEFEN_43" }, RequiredLicenceType.ProductionOrder, RequiredLicenceType.QualityControl)]
    class DefectGroupForm : AbstractFormInitializer
    {
        public DefectGroupForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                // A freeze failure is reported twice: as a status-bar message using the form-init
                // key shared by these initializers plus the exception's message, and through the
                // exception handler with the full exception.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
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
