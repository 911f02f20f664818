/*
 * Binds the item phrases screen to form type DORBEFEN_35 through its XML layout and keeps item and
 * choose-from-list IDs that other code can refer to by name. Opening the form runs no extra setup.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Loads this XML layout for form type DORBEFEN_35, under the same licence gating as the other
    /// item screens.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.CrmComaptibility, RequiredLicenceType.ResourceScheduler)]
    internal class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // Unique IDs of items in the XML layout; they must match that layout, or any lookup by
        // these names fails to find the item.
        internal class Controls
        {
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";

        }
        internal class DataSources
        {
            internal class UserDataSources
            { }
            internal class DbDataSources { }
            internal class DataTables { }
        }
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }

        public override void InitializeForm(Form form)
        {
        }
    }
}
