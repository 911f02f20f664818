/*
 * Declares the initializer for a custom item phrases form, loaded from its XML layout through
 * LoadForm. It publishes the string identifiers other code can use to reach two of its controls
 * and one choose-from-list.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new String[] { "DORBEFEN_35" }, BaseCommon.Keys.ItemDetails, BaseCommon.Keys.ProcessForce)]
    class ItemPhrasesForm:AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application)
            : base(application)
        {}

        public override void InitializeForm(Form form)
        {}

        internal class Controls
        {
            /// <summary>
            /// These are static fields, not const or readonly, so other code reads them through the
            /// type and could also reassign them.
            /// </summary>
            public static String Rectangle = "ClassRect";
            public static String PhCodeETB = "CodBox";
        }

        internal class DataSources
        {
            internal class UserDataSources
            {}
            internal class DataTables
            {}
            internal class DbDataSources
            {}
        }
        // Unlike its sibling classes this is a struct, but it holds only a static field. Callers
        // read ItemPhrasesForm.ChooseFromLists.GroupCFL and never need an instance.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }
    }
}
