/*
 * An initializer whose InitializeForm leaves the form unchanged. Its one piece of logic is
 * IsObjectAlive, a linear check for whether a form holds an item with a given unique ID, and
 * nothing in this class calls it. The nested Controls and DataSources classes declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.Models.ProductionOrder;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Models;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Registers the property group form layout under form type "DORBEFEN_30"; it is loaded only when
    /// both the Manufacturing and ProFormaB licence types are present.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.ProFormaB)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {

        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        // Goes through form.Items one at a time and breaks at the first item whose UniqueID equals
        // uniqueId. It returns false if no item matches or the form has no items. The cost grows
        // with the number of items: a miss on a form with 20 items compares all 20.
        bool IsObjectAlive(Form form, string uniqueId)
        {
            bool returnVal = false;

            var enumItems = form.Items.GetEnumerator();

            while (enumItems.MoveNext())
            {
                if ((enumItems.Current as Item).UniqueID == uniqueId)
                {
                    returnVal = true;
                    break;
                }
            }

            return returnVal;
        }

        // Subgroups.Columns is nested under Controls to group names for a grid's columns, but it
        // declares none.
        internal class Controls
        {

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
