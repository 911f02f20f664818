/*
 * Registers a form type with its XML layout and licence types, and forwards the application to
 * AbstractFormInitializer. InitializeForm has an empty body.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// Each escaped "\\" in the path becomes a single backslash separator at run time.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", "UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl) : base(appl) { }

        #region IForm Members

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #endregion IForm Members
    }
}
