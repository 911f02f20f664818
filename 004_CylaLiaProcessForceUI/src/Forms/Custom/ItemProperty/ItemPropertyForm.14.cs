/*
 * Prepares the item property form when it opens and tells the resizer which controls follow form
 * size changes. InitializeForm sets the group and sub-line combo boxes to their expand type and
 * fills the group combo only when it has no values. Any failure in that setup is shown as a
 * translated status bar error rather than thrown. The nested classes are empty holders that the
 * static using directives import. IsObjectAlive scans the form's items for one unique ID.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using static CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty.ItemPropertyForm.Controls;
using static CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty.ItemPropertyForm.Controls.Words.Columns;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Registered for form type "DORBEFEN_33" under the licence manager type, with the layout loaded
    /// from the XML.
    /// </summary>
    [LoadForm(@"UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" }, Licencing.RequiredLicenceType.LicenceManager, Licencing.RequiredLicenceType.Administration)]
    class ItemPropertyForm : AbstractFormInitializer
    {
        // Passes the application to the base initializer; this class keeps no state of its own.
        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        
        // Expects the XML layout to contain items "grpCodCmb" and "subLNoCmb"; if either is
        // missing, Items.Item throws and the catch below reports it.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                var cbx = (SAPbouiCOM.ComboBox)form.Items.Item("grpCodCmb").Specific;
                // Both combo boxes get the same expand type from UITools before any values are
                // checked or loaded.
                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values already present, for example from the XML or an earlier run, are kept and
                // not loaded a second time.
                if (cbx.ValidValues.Count == 0)
                {
                    CylaLia.ProcessForce.UI.Events.Custom.ItemProperty.ItemPropertyTools.SetGroupValidValues(cbx);
                 }

            }
            catch (Exception e)
            {
                // Shows the exception text through the translated "FormInitError" message, so the
                // form still opens without the extra setup.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { e.Message });
            }

        }
        // Builds a new list on each call: items "1" and "2" are passed with a false flag, while
        // the rectangle and the matrix pass true for both flags.
        public override List<Control> GetScalingData()
        {
            return new List<Control> {
                new Control("1",false),
                new Control("2",false),
                new Control("iprWrdRct", true, true),
                new Control("iprWrdMtx", true, true)
            };

        }


        #region Helpers
        #region Methods - Helper Methods
        // Walks every item on the form in order and stops at the first one whose UniqueID matches
        // exactly; returns false for a form with no items or no match.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool result = false;
            var enumarator = form.Items.GetEnumerator();
            while (enumarator.MoveNext())
            {
                var item = enumarator.Current as SAPbouiCOM.Item;
                // The comparison is ordinal and case-sensitive, so "iprwrdmtx" would not match
                // "iprWrdMtx".
                if (item.UniqueID == uniqueId)
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        #endregion
        #region Inner classes
        #region Inner class Controls
        // Declares no members; Controls and its nested Words.Columns exist so the static using
        // directives at the top of the file resolve.
        internal class Controls
        {
            #region Inner class Matrix
            internal class Words
            {
                #region  Inner Class Coulumns
                internal class Columns
                {
                }
                #endregion
            }
            #endregion
        }
        #endregion
        #region Inner class Data Sources
        // Holder for data source names; neither it nor UserDataSources declares any members.
        internal class DataSources
        {
            #region Inner class UserDataSources
            internal class UserDataSources
            {
            }
            #endregion
        }
        #endregion
        #region Inner class ChooseFromLists
        // Empty holder for choose-from-list identifiers.
        internal class ChooseFromLists
        { }
        #endregion
        #endregion
        #endregion
    }
}
