/*
 * Registers the item phrases form with an empty InitializeForm. It exposes the form's item and
 * choose-from-list IDs as static strings, so other code can refer to "ClassRect", "CodBox" and
 * "CFL_1" by name.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.BusinessObject)]
    class ItemPhrasesForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemPhrasesForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {

        }
        #endregion

        internal class Controls
        {
            /// <summary>
            /// Unlike const, these static readonly values are read at run time and are not embedded
            /// into referencing assemblies at compile time.
            /// </summary>
            public static readonly string Rectangle = "ClassRect";
            public static readonly string PhCodeETB = "CodBox";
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

        // ChooseFromLists is a struct here rather than a class; it serves only as a holder for its
        // static ID.
        public struct ChooseFromLists
        {
            public static readonly string GroupCFL = "CFL_1";
        }
    }
}
