/*
 * Ties the phrase layout file and form type DORBEFEN_35 to two required licence types, and keeps
 * as constants the unique IDs of a rectangle item, a code edit box and a choose-from-list. Setup
 * in code is empty, so the form runs as its XML defines.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.ProductionPlanning, RequiredLicenceType.ItemCostingAndDirectManagement)]
    internal class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        // Left empty: nothing is added after the layout is loaded.
        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            internal static readonly string Rectangle = "ClassRect";
            internal static readonly string PhCodeETB = "CodBox";
        }

        internal class DataSources
        {
            internal class DataTables
            {
            }

            internal class DbDataSources
            {
            }

            internal class UserDataSources
            {
            }

        }

        // A struct rather than a class, but it is used the same way, through one static ID.
        public struct ChooseFromLists
        {
            public static readonly string GroupCFL = "CFL_1";
        };

    }
}
