/*
 * Prepares the item property form once its XML layout is loaded. InitializeForm sets the expand
 * type on the "grpCodCmb" and "subLNoCmb" comboboxes, and it fills the group combobox's valid
 * values only when the combobox has none yet. Any exception raised during that setup is caught and
 * shown on the status bar, so a failed setup does not stop the form from opening. GetScalingData
 * hands the resizing support four item ids, each with its own flags. The nested Controls,
 * DataSources and ChooseFromLists classes declare no members.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
    using System;
    using System.Collections.Generic;
    using SAPbouiCOM;
    using Exception = System.Exception;

    /// <summary>
    /// Binds form type DORBEFEN_ItemPrp to its XML layout and menu DORBEFEN_33 under the CostAccounting
    /// and DataImporter licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrp", "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.CostAccounting, RequiredLicenceType.DataImporter)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The `as` cast yields null when the item is not a ComboBox; the Count check below
                // then throws, and the catch block reports that exception.
                ComboBox combo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // The group values are filled only when the list is empty, so values already
                // present, for example from the XML layout, are kept as they are.
                if (combo.ValidValues.Count == 0)
                    ItemPropertyTools.SetGroupValidValues(combo);
            }
            catch (Exception ex)
            {
                // The exception text is passed as the argument to the localised message key, so
                // the user sees the underlying cause.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { ex.Message });
            }
        }

        // Each call builds a new list: items "1" and "2" get a single false flag, while
        // "iprWrdRct" and "iprWrdMtx" get two true flags.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new CylaLia.Core.UI.Resizing.Control("1", false),
                new CylaLia.Core.UI.Resizing.Control("2", false),
                new CylaLia.Core.UI.Resizing.Control("iprWrdRct",true,true),
                new CylaLia.Core.UI.Resizing.Control("iprWrdMtx",true,true)
            };
        }

        internal class Controls
        {
            public Controls()
            {
            }

            internal class Words
            {
                public Words()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
