/*
 * Sets up the item property form after it loads. The group and sub-line combo boxes are switched
 * to expanded display, and the group combo is filled from ItemPropertyTools only while it has no
 * valid values. Any exception during setup is shown on the status bar and not passed on to the
 * caller. GetScalingData gives the resizing code the four form items it handles. The nested
 * classes hold no members.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Opened under "DORBEFEN_ItemPrp" from the listed XML file, tied to menu "DORBEFEN_33", and requires
    /// both the extended licence and the core licence.
    /// </summary>
    [LoadForm("DORBEFEN_ItemPrp", "UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.ProcessForceExtended, RequiredLicenceType.ProcessForceCore)]
    internal class ItemPropertyForm : AbstractFormInitializer
    {
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The `as` cast gives null if the item is not a ComboBox. The Count check below
                // then throws, and the catch block reports it.
                var cmb = form.Items.Item("grpCodCmb").Specific as ComboBox;

                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // The guard means values are added only to an empty combo. If the combo already
                // has entries, they are left as they are and none are appended.
                if (cmb.ValidValues.Count == 0)
                {
                    ItemPropertyTools.SetGroupValidValues(cmb);
                }
            }
            catch (Exception ex)
            {
                // The message key and the exception text go to the status bar. Because nothing is
                // rethrown, InitializeForm returns normally.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
            }
        }

        public override List<Control> GetScalingData()
        {
            // Items "1" and "2" are given one false flag each. The rectangle and matrix items are
            // given two true flags each. What these flags mean is decided by Control.
            List<Control> lst = new List<Control>()
            {
                new Control("1",  false),
                new Control("2",  false),
                new Control("iprWrdRct",  true,  true),
                new Control("iprWrdMtx",  true,  true)
            };
            return lst;
        }
        #region Inner classes

        #region Objects

        // These nested classes, like the ones below, have only empty constructors and carry no
        // names or state.
        internal class Controls
        {
            public Controls()
            { }
            #region Objects

            internal class Words
            {
                public Words()
                { }

                internal class Columns
                {
                    public Columns()
                    { }
                }
            }

            #endregion Objects
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        #endregion Objects
        #region DataSources

        internal class DataSources
        {
            public DataSources()
            { }

            internal class UserDataSources
            {
                public UserDataSources()
                { }
            }
        }

        #endregion DataSources

        #endregion Inner classes
    }
}
