namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    using CylaLia.ProcessForce;
    using CylaLia.ProcessForce.UI.Forms.Base;
    using SAPbouiCOM;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.UI;
    using CylaLia.ProcessForce.Models;
    using CylaLia.Core.DataBinding;

    using CylaLia.Core.ProcessForceForms.Forms.Base;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.ProcessForceForms;
    using CylaLia.Core.UI.Forms.MenuBase;
    using CylaLia.Core.Menu;
    using CylaLia.ProcessForce.Models.UDO.Components;
    using CylaLia.ProcessForce.Models.UDO;

    /// <summary>
    /// The layout path uses backslashes in a verbatim string, unlike the forward slashes in the
    /// other screens. Menu entry "DORBEFEN_36" opens form type "DORBEFEN_ItemPhGrp".
    /// </summary>
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new string[] { "DORBEFEN_36" }, RequiredLicenceType.PF_Gold, RequiredLicenceType.PF_Silver)]
    internal class ItemPhraseGroupForm : AbstractFormInitializer
    {
        public ItemPhraseGroupForm(Application appl)
            : base(appl)
        {
        }

        // No extra setup is done here.
        public override void InitializeForm(Form form)
        {
        }
    }
}
