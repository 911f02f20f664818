/*
 * Declares the item group screen as a form initializer. Its attribute binds a form type to an XML
 * layout and one menu entry, and its nested classes hold control, data source and choose-from-list
 * identifiers, though none declares any members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Base.Forms;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroup
{
    /// <summary>
    /// Type "DORBEFEN_OIGroup" and menu entry "DORBEFEN_37" must stay in step with the layout file and
    /// the menu registration.
    /// </summary>
    [LoadForm("DORBEFEN_OIGroup", "UI/Forms/Custom/ItemGroup/DORBEFEN_ItemGroupForm.xml", new string[] { "DORBEFEN_37" }, RequiredLicenceType.BasicLicense, RequiredLicenceType.ProcessForce)]
internal class ItemGroupForm : AbstractFormInitializer
    {
        // Hands the application object to the base class and keeps no state of its own.
        public ItemGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The body is empty, so this class adds no setup to the form it is given.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            
        }

        internal class Controls
        {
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

        internal class ChooseFromLists { }
    }
}
