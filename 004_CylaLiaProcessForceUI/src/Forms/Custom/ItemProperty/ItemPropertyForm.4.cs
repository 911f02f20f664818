/*
 * Sets up the item property form when it opens: both combo boxes get an expand type, and the group
 * combo is filled with valid values only when it has none yet. An exception during setup is shown
 * on the status bar under a message key instead of being passed on. GetScalingData gives the
 * resizing layer the controls to adjust when the form changes size.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Resizing;
using SAPbouiCOM;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Binds this initializer to the form type and its XML layout, together with the listed licence
    /// types.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrp", @"UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new[] { "DORBEFEN_33" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Standard)]
    internal class ItemPropertyForm : Core.UI.Forms.AbstractFormInitializer
    {
        public ItemPropertyForm(Application application)
            : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                var grpCodCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;

                // Both combo boxes are reached by item ID through the form, so grpCodCmb above is
                // needed only for the check below.
                Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "subLNoCmb");

                // Runs the fill only on an empty list, so values already present are left as they
                // are.
                if (grpCodCmb.ValidValues.Count == 0)
                    Events.Custom.ItemProperty.ItemPropertyTools.SetGroupValidValues(grpCodCmb);
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
        }

        public override List<Control> GetScalingData()
        {
            return new List<Control>(1)
            {

                new Control("1",
                    false),
                new Control("2",
                    false),
                new Control("iprWrdRct",
                    true, true),
                new Control("iprWrdMtx",
                    true, true),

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
