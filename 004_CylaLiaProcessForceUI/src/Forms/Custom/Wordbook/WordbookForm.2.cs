/*
 * Binds the wordbook form layout to its licence requirements. Its InitializeForm override does no
 * work, and any exception would be rethrown unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models.Wordbook;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Wordbook
{
    /// <summary>
    /// The first licence argument is a bitwise OR of Standard and Full rather than a single value.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Wordbook/DORBEFEN_WordbookForm.xml", new[] { "DORBEFEN_34" }, RequiredLicenceType.Standard | RequiredLicenceType.Full, RequiredLicenceType.StandardOrFull)]
    class WordbookForm : AbstractFormInitializer
    {
        public WordbookForm(Application application) : base(application) { }


        public override void InitializeForm(Form form)
        {
            try
            {

            }

            catch (Exception)
            {
                throw;
            }
        }
        // Declares only a parameterless constructor.
        internal class Controls
        {
            public Controls() { }
        }
    }
}
