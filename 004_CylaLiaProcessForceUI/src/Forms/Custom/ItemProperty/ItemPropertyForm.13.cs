/*
 * Prepares the item property form after its layout loads. SetExpandTypeToCombobox is applied to
 * both combo boxes, and the group combo box has its valid values filled. Any exception is shown as
 * a status-bar message instead of being thrown. The class also supplies the item list used for
 * resizing, and a private lookup that tests whether an item with a given unique ID exists.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Loads the layout for form type DORBEFEN_33, and only when the two listed licence types are
    /// present.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.ProductionPlanning, RequiredLicenceType.ItemCostingAndDirectManagement)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The cast uses as, so an item that is not a combo box yields null. The Count
                // check below then throws, and the catch reports it.
                ComboBox comboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;
                form.SetExpandTypeToCombobox("grpCodCmb");
                form.SetExpandTypeToCombobox("subLNoCmb");
                // Values are loaded only when the combo box has none, so existing entries are left
                // as they are.
                if (comboBox.ValidValues.Count == 0)
                    ItemPropertyTools.SetGroupValidValues(comboBox);
            }
            catch (System.Exception ex)
            {
                // The exception text is the sole argument of the message key.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { ex.Message });
            }
        }

        public override List<Control> GetScalingData()
        {
            // Items 1 and 2 pass one false flag, while the iprWrd rectangle and matrix pass true
            // twice, so the resizer treats those two differently.
            return new List<Control>() {
                new Control("1", false),
                new Control("2", false),
                new Control("iprWrdRct", true, true),
                new Control("iprWrdMtx", true, true),
            };
        }

        // Walks the items with a non-generic enumerator and stops at the first UniqueID equal to
        // the argument. With no match or no items, it returns false.
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool result = false;

            System.Collections.IEnumerator enumerator = form.Items.GetEnumerator();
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
            internal class Words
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

        internal class ChooseFromLists
        {
        }
    }
}
