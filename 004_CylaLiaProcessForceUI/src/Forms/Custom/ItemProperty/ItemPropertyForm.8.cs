/*
 * Sets up the item property form once it has loaded. InitializeForm prepares the form's two combo
 * boxes and fills the group combo. GetScalingData supplies resize entries for four items. Errors
 * raised during initialization never leave InitializeForm and are shown on the status bar instead.
 * The nested classes hold nothing besides empty constructors.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Registers the item property form under "DORBEFEN_ItemPrp" with its layout file and "DORBEFEN_33",
    /// requiring both the generic forms and ProcessForce licence types.
    /// </summary>
    [LoadForm(@"DORBEFEN_ItemPrp", @"UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, RequiredLicenceType.GenericForms, RequiredLicenceType.ProcessForce)]
    class ItemPropertyForm : AbstractFormInitializer
    {
        // Passes the application object straight to the base initializer; this class stores
        // nothing itself.
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // The `as` cast gives null if the item is not a combo box; the Count access below
                // then throws, and the catch handles it.
                SAPbouiCOM.ComboBox cmbGrpCod = form.Items.Item("grpCodCmb").Specific as SAPbouiCOM.ComboBox;
                // Both combos get their expand type set before any valid values are added.
                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Group values are loaded only when the combo has no entries yet, so a combo that
                // already holds values is left as it is.
                if (cmbGrpCod.ValidValues.Count == 0)
                    ItemPropertyTools.SetGroupValidValues(cmbGrpCod);
            }
            catch (Exception e)
            {
                // Any exception from the steps above, including a missing item, is shown under
                // this message key with its text and is not rethrown to the caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
            }
        }

        // Builds a new list on every call with four entries. Items "1" and "2" get one false flag,
        // and "iprWrdRct" and "iprWrdMtx" get two true flags. The return type spells out the same
        // Resizing Control that the body uses.
        public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
        {
            return new List<Control>()
            {
                new Control("1",false),
                new Control("2",false),
                new Control("iprWrdRct",true,true),
                new Control("iprWrdMtx",true,true),
            };
        }

        #region Nested type: Controls

        // Controls
        internal class Controls
        {
            public Controls()
            {
            }

            #region Nested type: Words

            /// <summary>
            /// Words and its nested Columns, like the enclosing Controls, declare only a
            /// parameterless empty constructor.
            /// </summary>
            internal class Words
            {
                public Words()
                {
                }

                #region Nested type: Columns

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }

                #endregion
            }

            #endregion
        }

        #endregion

        #region Nested type: DataSources

        // Data Sources
        internal class DataSources
        {
            public DataSources()
            {
            }

            #region Nested type: UserDataSources

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }
            }

            #endregion
        }

        #endregion

        #region Nested type: ChooseFromLists

        // ChooseFromLists and the DataSources group above it define no fields or methods.
        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        #endregion
    }
}
