/*
 * Declares an SAPbouiCOM form initializer that LoadForm links to the ID "DORBEFEN_OIPhra", its XML
 * layout, a one-entry string array and the ItemDetails and WorkInProcess licence types.
 * Initialisation is left to AbstractFormInitializer. The class adds string identifiers for two
 * form items and one choose-from-list, so other code can refer to them by name.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Events;
using CylaLia.ProcessForce.DataAccess;
using CylaLia.ProcessForce.DataAccess.Querries.MaterialPhrase;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrasesGroup;
using CylaLia.ProcessForce.DataAccess.Querries.Material;
using CylaLia.Core.UI;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases
{
    [LoadForm("DORBEFEN_OIPhra", "UI/Forms/Custom/ItemPhrases/DORBEFEN_ItemPhrasesForm.xml", new string[] { "DORBEFEN_35" }, RequiredLicenceType.ItemDetails, RequiredLicenceType.WorkInProcess)]
    internal class ItemPhrasesForm:AbstractFormInitializer
    {
        public ItemPhrasesForm(SAPbouiCOM.Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

        internal class Controls
        {
            /// <summary>
            /// These are public static fields, not readonly or const, so an assignment anywhere
            /// changes the value that every reader sees.
            /// </summary>
            public static string Rectangle = "ClassRect";
            public static string PhCodeETB = "CodBox";            
        }
        public struct ChooseFromLists
        {                
            public static string GroupCFL = "CFL_1";
        }
        internal class DataSources
        {
            internal class UserDataSources
            {

            }
            internal class DataTables
            {
            }
            internal class DbDataSources
            {
            }
        }       
    }
}
