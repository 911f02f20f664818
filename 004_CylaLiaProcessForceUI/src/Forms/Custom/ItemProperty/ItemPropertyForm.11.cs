/*
 * Prepares the item property screen when it opens: it makes two combo boxes expandable, fills the
 * group combo with its values and names the items the resizer should scale. Any error during setup
 * is shown on the status bar rather than passed on to the caller.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Loads the screen layout from this XML for form type DORBEFEN_33, gated on the two licence types
    /// listed.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.CrmComaptibility, RequiredLicenceType.ResourceScheduler)]
    internal partial class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application)
        {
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
            {  }
        }
        internal class ChooseFromLists {}

        public override void InitializeForm(Form form)
        {
            try
            {
                // The cast gives null if the item is not a combo box; the count check below would
                // then throw, and the catch reports it.
                ComboBox cmb = form.Items.Item("grpCodCmb").Specific as ComboBox;

                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values are added only when the combo has none, so initializing a form whose
                // combo is already filled adds no duplicates.
                if(cmb.ValidValues.Count == 0)
                {
                    ItemPropertyTools.SetGroupValidValues(cmb);
                }
            }
            catch (Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
        }

        // Lists the four items the resizer handles; the rectangle and matrix carry an extra true
        // argument that items 1 and 2 do not.
        public override List<Control> GetScalingData()
        {
            return new List<Control>() {
                new Control("1",false),
                new Control("2",false),
                new Control("iprWrdRct",true,true),
                new Control("iprWrdMtx",true,true)

            };
        }

        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool rtn = false;
            System.Collections.IEnumerator enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if ((enumerator.Current as global::SAPbouiCOM.Item).UniqueID == uniqueId)
                {
                    rtn = true;
                    break;
                }
            }
            return rtn;
        }
    }
}
