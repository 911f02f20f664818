/*
 * Declares an SAPbouiCOM form initializer that LoadForm ties to the ID "DORBEFEN_ItemPrpGrp", an
 * XML layout file, a one-entry string array and the ItemDetails and WorkInProcess licence types.
 * Its constructor and InitializeForm only defer to AbstractFormInitializer.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{   
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.ItemDetails, RequiredLicenceType.WorkInProcess)]
    internal class ItemPropertyGroupForm:AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application) { }
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }
        internal class Controls
        {
            /// <summary>
            /// The nested Controls.Subgroups.Columns and DataSources.UserDataSources classes hold
            /// no members.
            /// </summary>
            internal class Subgroups
            {
                internal class Columns { 
                }
            }
        }
        internal class DataSources
        {
            internal class UserDataSources
            {
                
            }
        }
    }
}
