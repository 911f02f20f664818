/*
 * Ties the wordbook form to its XML layout for one form type; InitializeForm is empty, so the form
 * opens just as the XML defines it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Wordbook
{
    [LoadForm(@"UI/Forms/Custom/Wordbook/DORBEFEN_WordbookForm.xml", new string[] { "DORBEFEN_34" }, RequiredLicenceType.ProcessForce)]
    internal class WordbookForm : AbstractFormInitializer
    {
        public WordbookForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            public Controls() { }
        }
    }
}
