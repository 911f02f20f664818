/*
 * Ties the item phrases form to its XML layout through LoadForm and has no setup logic of its own.
 * It names two control IDs and one choose-from-list ID as static strings for other code to look
 * up.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce;
using CylaLia.ProcessForce.API.Native;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new[] { "DORBEFEN_35" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Any)]
    class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        internal class Controls
        {
            /// <summary>
            /// These are static fields, not constants, so the IDs are read at runtime and can still
            /// be assigned.
            /// </summary>
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";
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
        // This is a struct, unlike the nested classes, but it carries only a static field, so its
        // kind does not change how the ID is read.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }

    }
}
