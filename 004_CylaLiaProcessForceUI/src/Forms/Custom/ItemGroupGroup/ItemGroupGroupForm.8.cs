/*
 * Declares the screen for groups of item groups as a form initializer. Its attribute binds form
 * type "DORBEFEN_ItemGrpGrp" to an XML layout in a folder of the same name and to a single menu
 * entry. The nested classes sort identifiers by kind: controls, data tables, database and user
 * data sources, and choose-from-lists.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Core.ResourcesStructure.Selection;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.UI.Base.Forms;
using CylaLia.ProcessForce.UI.Forms.Base.RoutingSelectionLine;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemGroupGroup
{
    /// <summary>
    /// Groups of item groups; menu entry "DORBEFEN_38" follows the item group screen's "DORBEFEN_37".
    /// </summary>
    [LoadForm("DORBEFEN_ItemGrpGrp", "UI/Forms/Custom/ItemGroupGroup/DORBEFEN_ItemGroupGroupForm.xml", new string[] { "DORBEFEN_38" }, RequiredLicenceType.BasicLicense, RequiredLicenceType.ProcessForce)]
   internal class ItemGroupGroupForm : AbstractFormInitializer
    {
        // Passes the application through to the base initializer and stores nothing else.
        public ItemGroupGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The override is empty, so this class leaves any form passed in unchanged.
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
