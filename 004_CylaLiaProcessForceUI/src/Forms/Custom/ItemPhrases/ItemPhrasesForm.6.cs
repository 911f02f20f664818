/*
 * Registers the item phrases screen under menu DORBEFEN_35 through LoadForm. Unlike its
 * neighbours, it names SAP and base types by full namespace instead of using directives. Besides
 * the empty InitializeForm, it keeps control and choose-from-list IDs as static string fields that
 * other code can read by name.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Form type "DORBEFEN_OIPhra" differs from the class name; the XML layout must declare this same
    /// type ID for the binding to match.
    /// </summary>
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[]
    {
        "DORBEFEN_35"

    }, RequiredLicenceType.InProduction, RequiredLicenceType.Regular)]
    class ItemPhrasesForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        #region Nested type: Controls
        class Controls
        {
            /// <summary>
            /// These are static readonly rather than const, so callers read the value at run time
            /// instead of copying it into their own compiled code.
            /// </summary>
            public static readonly string Rectangle = "ClassRect";
            public static readonly string PhCodeETB = "CodBox";
        }
        #endregion

        #region REGION: CHOOSE FROM LIST
        // A struct used only as a container for static fields. It is public, but it can be reached
        // only where the internal outer class can be reached.
        public struct ChooseFromLists
        {
            #region Group

            /// <summary>
            /// This is a plain string, so a mismatch with the choose-from-list ID in the layout is
            /// not caught at compile time.
            /// </summary>
            public static readonly string GroupCFL = "CFL_1";

            #endregion
        }
        #endregion

        #region Nested type: DataSources
        class DataSources
        {
            #region Nested type: DataTables
            class DataTables
            {
            }

            #endregion

            #region Nested type: DbDataSources
            class DbDataSources
            {
            }

            #endregion

            #region Nested type: UserDataSources
            class UserDataSources
            {
            }

            #endregion
        }
        #endregion
    }
}
