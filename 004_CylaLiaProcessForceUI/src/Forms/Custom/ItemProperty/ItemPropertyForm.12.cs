/*
 * Sets up the item property screen for form type DORBEFEN_33. After the layout loads,
 * InitializeForm sets the expand type on the group and sub-line combo boxes and fills the group
 * list when it has no values, reporting any failure on the status bar instead of throwing.
 * GetScalingData lists which items take part in resizing and with which flags, and IsObjectAlive
 * checks whether an item UID exists on a form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Authorization;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Custom.ItemProperty;
using RequiredLicenceType = CylaLia.Core.UI.RequiredLicenceType;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Database.UDT;
using CylaLia.ProcessForce.Initialization.UserDefinitions;
using CylaLia.ProcessForce.Initialization.UserFields;
using CylaLia.ProcessForce.Initialization.UDOs;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Database.Settings;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ItemProperty
{
    /// <summary>
    /// Layout for form type DORBEFEN_33, loaded only under an Intermediate licence; logging mocks the
    /// form parameter, and exceptions are reported.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ItemProperty/DORBEFEN_ItemPropertyForm.xml", new string[] { "DORBEFEN_33" },
        RequiredLicenceType.Intermediate, RequiredLicenceType.None)]
    [LogMethod(MockParameters = new string[] { "form" }
        , AttributeExclusion = true)]
    [LogException(ReportException = true)]
    class ItemPropertyForm : AbstractFormInitializer
    {

        public ItemPropertyForm(SAPbouiCOM.Application application) : base(application)
        { }

        [LogIgnore]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {

                // The as cast gives null if the item is not a ComboBox; reading ValidValues.Count
                // would then throw and end up in the catch below.
                ComboBox cmb = form.Items.Item("grpCodCmb").Specific as ComboBox;
                UITools.SetExpandTypeToCombobox(form, "grpCodCmb");
                UITools.SetExpandTypeToCombobox(form, "subLNoCmb");
                // Values are filled only when the list is empty, so a combo box that already has
                // entries keeps them unchanged.
                if (cmb.ValidValues.Count == 0)
                {
                    ItemPropertyTools.SetGroupValidValues(cmb);
                }

            }
            catch (Exception er)
            {
                // Shows a message key plus the exception text; the exception is swallowed, so the
                // form still opens with whatever was set before the failure.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", er.Message);
            }
        }
        // Each entry names an item UID with flags: items "1" and "2" get false, while the word
        // rectangle and word matrix get true for both flags.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1){
            new Control("1",false),
            new Control("2" ,false),
            new Control("iprWrdRct",true,true),
            new Control("iprWrdMtx",true,true)
            };

        }

        // Linear scan over every item, stopping at the first UID match; a form with no items or no
        // match gives false.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool Alive = false;
            foreach (SAPbouiCOM.Item item in form.Items)
            {
                if (item.UniqueID == uniqueId)
                {
                    Alive = true;
                    break;
                }
            }
            return Alive;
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
