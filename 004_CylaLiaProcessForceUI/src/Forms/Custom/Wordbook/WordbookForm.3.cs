using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Wordbook
{
    /// <summary>
    /// Loads the wordbook form layout for form type DORBEFEN_34, available only with a Manufacturing
    /// licence.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Wordbook/DORBEFEN_WordbookForm.xml", new string[] { "DORBEFEN_34" }, RequiredLicenceType.Manufacturing)]
    class WordbookForm : AbstractFormInitializer
    {
        public WordbookForm(Application application) : base(application)
        {
        }

        // Adds nothing beyond what the XML layout defines.
        public override void InitializeForm(Form form)
        {
            
        }
        internal class Controls
        {
            public Controls()
            {
                
            }
        }
    }
}
