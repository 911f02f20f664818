using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    /// <summary>
    /// Binds the DORBEFEN_OIPhra screen to its layout and to menu entry DORBEFEN_35, under the Extreme
    /// and SAP licences.
    /// </summary>
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_35", RequiredLicenceType.Extreme, RequiredLicenceType.SAP)]
    internal class ItemPhrasesForm : AbstractFormInitializer
    {
        #region - Contructor 
        public ItemPhrasesForm(Application application) : base(application)
        {
        }

        #endregion

        #region - Public Methods 
        /// <summary>
        /// Left empty. The screen needs no setup in code beyond its layout.
        /// </summary>
        public override void InitializeForm(Form form)
        {
        }

        #endregion

        #region - Form's Specific Objects

        internal class Controls
        {
            /// <summary>
            /// These IDs must match the item UIDs in DORBEFEN_ItemPhrasesForm.xml. A lookup with a
            /// renamed ID would not find its item.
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

        public struct ChooseFromLists
        {
            /// <summary>
            /// This must match the choose-from-list ID that is declared in the layout file.
            /// </summary>
            public static string GroupCFL = "CFL_1";
            
        }
        #endregion
    }
}
