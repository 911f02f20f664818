/*
 * Holds the setup for the item phrases group form. It uses the unqualified SAPbouiCOM Application
 * and Form types, and it declares no nested name classes.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Xml.Serialization;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    /// <summary>
    /// This path is written with backslashes while the other forms use forward slashes. Because the
    /// string is verbatim, each backslash is kept as-is.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.ManagementCard, RequiredLicenceType.ProcessForce)]
    class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
