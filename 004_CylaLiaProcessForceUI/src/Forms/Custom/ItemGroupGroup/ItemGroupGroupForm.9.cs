/*
 * Declares an SAPbouiCOM form initializer that the LoadForm attribute links to the ID
 * "DORBEFEN_ItemGrpGrp", its XML layout file, a one-entry string array and the ItemDetails and
 * WorkInProcess licence types. The constructor forwards the application to AbstractFormInitializer
 * and InitializeForm forwards the form, so all behaviour comes from the base.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.DataAccess;
using CylaLia.ProcessForce.DataAccess.Querries.ItemProperty;
using SAPbouiCOM;
using CylaLia.ProcessForce.DataAccess.Translations;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.ItemDetails, RequiredLicenceType.WorkInProcess)]
    internal class ItemGroupGroupForm:AbstractFormInitializer
    {
        public ItemGroupGroupForm(SAPbouiCOM.Application application) :base(application) { }
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

        // The nested Controls, DataSources and ChooseFromLists classes declare no members.
        internal class Controls
        {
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
        internal class ChooseFromLists
        {
        }
        
    }
}
