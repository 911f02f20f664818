/*
 * Prepares the item property form when it opens. With the form frozen, it applies
 * UITools.SetExpandTypeToCombobox to two combo boxes and fills the group combo only while that
 * combo is still empty. Any exception is shown on the status bar rather than rethrown, and the
 * finally block always unfreezes the form. GetScalingData lists the item ids used for resizing,
 * and the nested classes hold no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    [LoadForm("DORBEFEN_ItemPrp", "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", "DORBEFEN_33", RequiredLicenceType.PFFND, RequiredLicenceType.None)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application) { }

        [Log(AttributePriority = 0, AttributeExclude = true)]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            form.Freeze(true);
            try
            {
                // The cast uses as, so if this item is not a ComboBox the variable is null and the
                // Count check below throws; the catch then reports that as the init error.
                SAPbouiCOM.ComboBox combobox = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;

                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values are added only to an empty list, so entries that are already present are
                // kept and not added a second time.
                if (combobox.ValidValues.Count == 0)
                {
                    ItemPropertyTools.SetGroupValidValues(combobox);
                }
            }
            catch (Exception e)
            {
                // The exception's message is passed as the only argument to the message key, and
                // the form stays open after the error is shown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { e.Message });
            }
            finally { form.Freeze(false); }
        }

        [Log(AttributeExclude = true)]
        public override List<Control> GetScalingData()
        {
            // Four item ids are listed, and only the last two carry the extra pair of true flags.
            return new List<Control>() {
                new Control("1",false),
                new Control("2",false),
                new Control("iprWrdRct",true,true),
                new Control("iprWrdMtx",true,true)
                        };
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
