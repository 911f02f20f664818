/*
 * Registers the item property group form with an empty InitializeForm. Its only logic is
 * IsObjectAlive, which checks a form for an item by unique ID. The Controls and DataSources
 * groupings declare no members.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    [LoadForm("UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.BusinessObject)]
    class ItemPropertyGroupForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemPropertyGroupForm(Application application) : base(application) {}

        public override void InitializeForm(Form form)
        {

        }
        // Walks form.Items one item at a time and stops at the first whose UniqueID exactly equals
        // uniqueId, case included. With no match, including a form with no items, it returns
        // false.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool f = false;
            System.Collections.IEnumerator cols = form.Items.GetEnumerator();
            while (cols.MoveNext())
            {
                if (((Item)cols.Current).UniqueID == uniqueId)
                {
                    f = true;
                    break;
                }
            }

            return f;
        }
        #endregion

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
