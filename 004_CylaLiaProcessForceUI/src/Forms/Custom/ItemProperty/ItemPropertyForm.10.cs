/*
 * Ties a form to its XML layout and to two required licence types through the LoadForm attribute,
 * and prepares the form when it opens. InitializeForm makes the grpCodCmb and subLNoCmb combo
 * boxes expandable and fills grpCodCmb from ItemPropertyTools, but only if it has no values yet.
 * GetScalingData names the four controls the resizing code works with. The nested Controls,
 * DataSources and ChooseFromLists classes contain only constructors.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.CheckBoxes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    [LoadForm(uid: "DORBEFEN_ItemPrp", xmlFile: "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.PF_ItemProperties, RequiredLicenceType.PF_Base)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(Application application) : base(application) { }



        public override void InitializeForm(Form form)
        {
            try
            {
                // The `as` cast yields null if the item is not a ComboBox. Any exception from here
                // on is caught below, and the steps after it are skipped.
                var grpCodeCmb = form.Items.Item("grpCodCmb").Specific as ComboBox;

                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");

                // Values are added only when the list is empty, so entries already present are not
                // appended a second time.
                if (grpCodeCmb.ValidValues.Count == 0)
                        ItemPropertyTools.SetGroupValidValues(grpCodeCmb);

            }
            catch (Exception ex)
            {

                // Failures, such as an unknown item id, go to the status bar under this message
                // key with the exception text. They are not rethrown.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);

            }
        }

        // Items "1" and "2" pass false, while iprWrdRct and iprWrdMtx pass true twice. The Control
        // class defines what those flags mean.
        public override List<Control> GetScalingData() => new List<Control>(new Control[] {
                new Control("1", false),
                new Control("2", false),
                new Control("iprWrdRct", true, true),
                new Control("iprWrdMtx", true,  true)
            });

        internal class Controls
        {
            public Controls() { }
            internal class Words
            {
                public Words() { }
                internal class Columns
                {
                    public Columns() { }
                }
            }

        }

        internal class DataSources
        {
            public DataSources() { }
            internal class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
    }
}
