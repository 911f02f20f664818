/*
 * Registers the item phrases form through LoadForm, with its form identifier, XML layout path, one
 * further identifier and two licence types, and holds as constants the string identifiers of two
 * layout items and one choose-from-list. InitializeForm only runs the base initialization.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Table;
using CylaLia.ProcessForce.Models;
using SAPbouiCOM;
using FormFilter = CylaLia.Core.UI.FormFilter;
using Settings = CylaLia.Core.UI.Settings;
using Query = CylaLia.Core.DI.Database.Query;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] { "DORBEFEN_35" }, RequiredLicenceType.BillOfMaterials, RequiredLicenceType.ProcessForce)]
    class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

        internal class Controls
        {
            /// <summary>
            /// Each value names an item in the form's layout, so it has to stay equal to the
            /// identifier used in the XML file.
            /// </summary>
            public const string Rectangle = "ClassRect";
            public const string PhCodeETB = "CodBox";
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

        public struct ChooseFromLists
        {
            public const string GroupCFL = "CFL_1";
        }
    }
}
