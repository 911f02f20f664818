/*
 * Prepares the item property form. It sets the expand type on the "grpCodCmb" and "subLNoCmb"
 * combo boxes and fills the group combo's valid values only when it has none, reporting any
 * exception as a translated status bar error. GetScalingData lists four item IDs with flags for
 * the resizing logic. IsObjectAlive looks up an item by unique ID.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    [LoadForm("UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.BusinessObject)]
    class ItemPropertyForm : AbstractFormInitializer
    {
        #region Implementation
        public ItemPropertyForm(Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The as cast yields null if the item is not a ComboBox. That null then fails at
                // ValidValues.Count, and the catch reports it.
                ComboBox groupCombobox = (form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);
                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values are added only to an empty list, so a combo that already has entries
                // keeps them and gets no second copy.
                if (groupCombobox.ValidValues.Count == 0)
                    ItemPropertyTools.SetGroupValidValues(groupCombobox);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
        }
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            // Items "1" and "2" each get one false flag, while the rectangle "iprWrdRct" and
            // matrix "iprWrdMtx" each get two true flags. The array size of 4 matches the four
            // entries.
            return new List<CylaLia.Core.UI.Resizing.Control>(new CylaLia.Core.UI.Resizing.Control[4] { new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("2", false),
                new CylaLia.Core.UI.Resizing.Control("iprWrdRct",true,true),
                new CylaLia.Core.UI.Resizing.Control("iprWrdMtx",true,true)});
        }
        // Linear search over form.Items that compares each UniqueID ordinally and
        // case-sensitively. It returns false when no item matches.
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
