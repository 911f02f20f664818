/*
 * Registers a screen through the LoadForm attribute. The class also supplies constant IDs that
 * other code can use to find parts of its XML layout: two controls and one choose-from-list.
 * InitializeForm adds nothing beyond the base call.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;

    using SAPbouiCOM;

    /// <summary>
    /// Form type "DORBEFEN_OIPhra" opens from menu entry "DORBEFEN_35" and needs the licences listed
    /// after the menu array.
    /// </summary>
    [LoadForm(
"DORBEFEN_OIPhra",
"UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml",
new string[] { "DORBEFEN_35" },
RequiredLicenceType.CorePP,
RequiredLicenceType.Standard)]
    internal class ItemPhrasesForm : AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

        internal class Controls
        {
            /// <summary>
            /// Each value is an item ID in the layout file named in the attribute, so renaming a
            /// control there requires changing the matching constant here.
            /// </summary>
            internal const string Rectangle = "ClassRect";
            internal const string PhCodeETB = "CodBox";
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

        // This is a public struct rather than an internal class, but its const is still read
        // through the type name without an instance.
        public struct ChooseFromLists
        {
            /// <summary>
            /// "CFL_1" has to match the choose-from-list ID declared in the layout file.
            /// </summary>
            public const string GroupCFL = "CFL_1";
        }
    }
}
