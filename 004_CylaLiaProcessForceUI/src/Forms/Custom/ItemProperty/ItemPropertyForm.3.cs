/*
 * Registers the item property form with the add-on, and on opening makes the group and sub-line
 * combo boxes expandable and fills the group combo if it has no values yet. The resize logic gets
 * its list of scaled items from GetScalingData, and any error during setup is shown on the status
 * bar instead of being thrown.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;

using PostSharp.Patterns.Diagnostics;

using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// The attribute links this class to a form id, the XML layout it is built from, and a string
    /// id list, and names the two licence types that allow the form.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrp", "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.PROCESS_FORCE, RequiredLicenceType.PROCESS_FORCE_LIGHT)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        // PostSharp's Log aspect skips this constructor; the same exclusion is set on each nested
        // class below.
        [Log(AttributeExclude = true)]
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // If the item is not a ComboBox, the as cast yields null and the ValidValues read
                // below throws, which lands in the catch block.
                ComboBox groupComboBox = form.Items.Item("grpCodCmb").Specific as ComboBox;
                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values are added only to an empty combo, so running setup again on a combo that
                // already has its groups does not add them a second time.
                if (groupComboBox.ValidValues.Count == 0)
                {
                    ItemPropertyTools.SetGroupValidValues(groupComboBox);
                }
            }
            catch (System.Exception ex)
            {
                // The exception message goes to the status bar with a form-specific message key,
                // so a failed setup leaves the form open rather than stopping its load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
        }

        // Each entry names a form item by id; the two standard items get false and the words
        // rectangle and matrix get two true flags, passed as given to Control.
        public override List<Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1", false),
                new Control("2", false),
                new Control("iprWrdRct", true, true),
                new Control("iprWrdMtx", true, true),
            };
        }

        // Empty nesting classes; Controls.Words.Columns, DataSources.UserDataSources and
        // ChooseFromLists declare no members in this class.
        [Log(AttributeExclude = true)]
        internal class Controls
        {

            [Log(AttributeExclude = true)]
            internal class Words
            {
                [Log(AttributeExclude = true)]
                internal class Columns
                {
                }
            }
        }

        [Log(AttributeExclude = true)]
        internal class DataSources
        {
            [Log(AttributeExclude = true)]
            internal class UserDataSources
            {
            }
        }

        [Log(AttributeExclude = true)]
        internal class ChooseFromLists
        {
        }
    }
}
