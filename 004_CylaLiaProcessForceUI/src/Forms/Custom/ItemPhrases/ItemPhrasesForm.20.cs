/*
 * Declares the item phrases form, which the LoadForm attribute registers under form type
 * DORBEFEN_OIPhra and menu DORBEFEN_35. Besides a pass-through constructor and an InitializeForm
 * that leaves the form unchanged, it keeps string IDs for two form items and one choose-from-list.
 * The IDs sit in nested classes so other code can refer to them by name.
 */
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Registered under menu DORBEFEN_35 and needs the Professional licence; the layout path is
    /// relative to the add-on folder.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm(formType: "DORBEFEN_OIPhra", xmlFile: "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", menuPositions: new[] { "DORBEFEN_35" }, license: RequiredLicenceType.Professional)]

    class ItemPhrasesForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        #region Classes

        // Static strings naming form items, so callers use these names instead of repeating the
        // literal IDs.
        internal class Controls
        {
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

        // A struct rather than a class, but it holds only the static choose-from-list ID.
        public struct ChooseFromLists
        {
            public static string GroupCFL = "CFL_1";
        }

        #endregion Classes
    }
}
