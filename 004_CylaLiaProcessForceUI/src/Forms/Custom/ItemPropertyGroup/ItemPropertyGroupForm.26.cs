/*
 * Registers the item property group layout for form type DORBEFEN_30 and leaves setup empty. Its
 * only logic is a private lookup that reports whether the form holds an item with a given unique
 * ID. The nested classes hold no constants.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using System.Collections;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemPropertyGroup
{
    /// <summary>
    /// Form type DORBEFEN_30 uses the same licence pair as the property screen.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemPropertyGroup/DORBEFEN_ItemPropertyGroupForm.xml", new string[] { "DORBEFEN_30" }, RequiredLicenceType.ProductionPlanning, RequiredLicenceType.ItemCostingAndDirectManagement)]
    internal class ItemPropertyGroupForm : AbstractFormInitializer
    {
        public ItemPropertyGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
        }

        // A linear scan like the property form's: it returns true on the first matching UniqueID
        // and false when the loop ends. The comparison uses string ==, so it is ordinal and
        // case-sensitive.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool result = false;

            IEnumerator enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if ((enumerator.Current as Item).UniqueID == uniqueId)
                {
                    result = true;
                    break;
                }
            }

            return result;
        }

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
