/*
 * Initializes the item-property form after it loads. It switches two combo boxes to expand mode
 * and fills the group combo only when that combo has no values. Any exception during setup is
 * shown on the status bar instead of being passed on. GetScalingData returns the controls used for
 * resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Binds the class to form id DORBEFEN_ItemPrp and its XML definition, with two required
    /// licence types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrp", @"UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", "DORBEFEN_33", RequiredLicenceType.ProcessForceProductionPlanning, RequiredLicenceType.ProcessForceCostAccounting)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // If the item is not a ComboBox, the as cast gives null, the Count check throws,
                // and the catch reports it.
                var cmbGroup = (form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox);

                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");

                // Values already in the list are kept, because new ones are added only to an empty
                // list.
                if (cmbGroup.ValidValues.Count == 0)
                {
                    Events.Custom.ItemProperty.ItemPropertyTools.SetGroupValidValues(cmbGroup);
                }
            }
            catch (Exception e)
            {
                // Passes a message key plus the exception text.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
            }
        }

        public override List<Control> GetScalingData()
        {
            // Items 1 and 2 are listed with one false flag, and the word rectangle and matrix with
            // two true flags.
            List<Control> result = new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("iprWrdRct", true, true),
                new Control("iprWrdMtx", true, true)
            };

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
