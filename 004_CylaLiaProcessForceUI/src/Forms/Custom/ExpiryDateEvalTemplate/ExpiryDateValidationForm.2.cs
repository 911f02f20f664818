/*
 * Binds an XML validation form definition to one form type and two licence types. Its initializer
 * freezes the form, then shows and unfreezes it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ExpiryDateEvalTemplate
{
    [LoadForm(@"UI/Forms/Custom/ExpiryDateEvalTemplate/DORBEFEN_ExpValidationForm.xml", new[] { "DORBEFEN_ExpValidation" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Manufacturing)]
    internal class ExpiryDateValidationForm : AbstractFormInitializer
    {
        public ExpiryDateValidationForm(Application app)
            : base(app)
        {
        }

        public override void InitializeForm(Form form)
        {
            form.Freeze(true);
            try
            {
            }
            finally
            {
                // This runs in finally, so a failure during setup still leaves the form visible
                // and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
    }
}
