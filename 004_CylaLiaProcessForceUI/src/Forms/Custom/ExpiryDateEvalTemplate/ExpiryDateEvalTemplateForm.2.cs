/*
 * Binds an XML form definition to one form type and two licence types through the LoadForm
 * attribute. Initialization only reveals the form while its drawing is frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ExpiryDateEvalTemplate
{
    [LoadForm(@"UI/Forms/Custom/ExpiryDateEvalTemplate/DORBEFEN_ExpiryDateEvalTemplate.xml", new[] { "DORBEFEN_ExpExtTempl" }, RequiredLicenceType.QualityControl, RequiredLicenceType.Manufacturing)]
    internal class ExpiryDateEvalTemplateForm : AbstractFormInitializer
    {
        public ExpiryDateEvalTemplateForm(Application application)
            : base(application)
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
                // This runs in finally, so the form is shown and unfrozen even when setup in the
                // try block throws.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        internal class Controls
        {
        }
    }
}
