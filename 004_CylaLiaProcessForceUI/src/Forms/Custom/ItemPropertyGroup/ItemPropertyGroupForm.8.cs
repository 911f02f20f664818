/*
 * Declares the item property group screen as a form initializer. Beyond its attribute binding it
 * has a pass-through constructor and an empty InitializeForm. It also holds a nested chain
 * Controls.Subgroups.Columns and a UserDataSources holder, and none of these declares any members.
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

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Registers the screen under type "DORBEFEN_ItemPrpGrp" with its layout file and menu entry
    /// "DORBEFEN_30"; it needs both the basic and the ProcessForce licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrpGrp", "UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.BasicLicense, RequiredLicenceType.ProcessForce)]
   internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        // The body is empty, so the form is left unchanged by this class.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }

        internal class Controls
        {

            /// <summary>
            /// With this nesting, a column identifier would be read as
            /// ItemPropertyGroupForm.Controls.Subgroups.Columns.Name, which keeps column names
            /// apart from other control identifiers.
            /// </summary>
            internal class Subgroups
            {

                
                internal class Columns
                {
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
