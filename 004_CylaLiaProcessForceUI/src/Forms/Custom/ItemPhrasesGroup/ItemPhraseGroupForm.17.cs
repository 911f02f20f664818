using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// This is a verbatim string, so the backslashes in the path are kept literally and are not
    /// escape characters. The menu entry is DORBEFEN_36.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", "DORBEFEN_36", RequiredLicenceType.Extreme, RequiredLicenceType.SAP)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        #region - Contructor 
        public ItemPhraseGroupForm(Application appl) : base(appl)
        {
        }
        #endregion

        #region - Public Methods 
        /// <summary>
        /// Left empty, so the screen is built only from its layout.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }
        #endregion
    }
}
