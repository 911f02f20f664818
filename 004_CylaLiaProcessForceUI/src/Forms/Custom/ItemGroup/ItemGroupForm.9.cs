/*
 * Declares an SAPbouiCOM form initializer whose LoadForm attribute binds it to the ID
 * "DORBEFEN_OIGroup", an XML layout path, a one-entry string array and the ItemDetails and
 * WorkInProcess licence types. The constructor hands the application to AbstractFormInitializer,
 * and InitializeForm passes the form on to the base without further setup.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.DataAccess;
using CylaLia.ProcessForce.DataAccess.Querries.ItemProperty;
using SAPbouiCOM;
using CylaLia.ProcessForce.DataAccess.Translations;
using RequiredLicenceType = CylaLia.ProcessForce.API.RequiredLicenceType;
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.ItemDetails, RequiredLicenceType.WorkInProcess)]
    internal class ItemGroupForm:AbstractFormInitializer
    {        
        public ItemGroupForm(SAPbouiCOM.Application application) :base(application) { }
        // Only delegates to the base, so the form gets exactly the base class's initialisation and
        // nothing form-specific.
        public override void InitializeForm(Form form)
        {
            base.InitializeForm(form);
        }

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
