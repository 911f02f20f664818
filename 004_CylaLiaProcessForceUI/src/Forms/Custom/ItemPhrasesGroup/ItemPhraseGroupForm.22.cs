/*
 * Hooks the item phrases group form into the form loader through LoadForm. Unlike its siblings, it
 * passes the XML path as a verbatim string with backslashes and declares no nested name classes.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using BaseCommon = CylaLia.ProcessForce.UI.BaseCommon;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup
{
    [LoadForm("DORBEFEN_ItemPhGrp", @"UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesGroupForm.xml", new String[] { "DORBEFEN_36" }, BaseCommon.Keys.ItemDetails, BaseCommon.Keys.ProcessForce)]
    class ItemPhraseGroupForm: AbstractFormInitializer
    {
        public ItemPhraseGroupForm(SAPbouiCOM.Application appl)
            : base(appl)
        {}

        public override void InitializeForm(Form form)
        {}
    }
}
