/*
 * Sets up a business-partner relations form opened from another form, and provides static helpers
 * that the parent form calls. Context menu entries use an id made of a fixed prefix, the form
 * type, an optional matrix name and an optional row, and the row is parsed back from the clicked
 * menu's id. The add and remove overloads must get the same arguments, or the ids will not match.
 * On activation, the parent reads the child's UID from its "ChildFrmID" user data source and
 * brings that form forward.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.Model;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.DataTypes;
using SAPbouiCOM;
using System;
using System.Linq;
using ArgumentType = CylaLia.ProcessForce.DataTypes.ArgumentType;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.CostAccounting, RequiredLicenceType.ProcessForce)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl) { }

        // Shows combo-box descriptions in the "iprBPRel" grid, then hides and freezes the form.
        // Any failure is shown in the status bar and registered, not rethrown.
        public override void InitializeForm(Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }

        // Reads the parent form's UID from the "ParentUID" user data source, trimming padding from
        // the stored value.
        public static string GetParentFormId(Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        // Joins the form type and matrix with '|' so each matrix gets its own entry. For example,
        // "134", "mtx" and row 3 give "DORBEFEN_BusinessPartnerRel|134|mtx|3".
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // A null row adds nothing after the separator, so the id ends with a bare '|'.
        public static void InitContextMenu(string formTypeEx,ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The UID is "DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}" so the row can be read
                // back from the clicked menu; it must match the id built in DisposeContextMenu or
                // removal finds nothing.
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.STRING);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void DisposeContextMenu(string formTypeEx,string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                var item = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // Checks that the entry exists before removing it, so disposing a menu that was
                // never added does nothing.
                if (menuItem.SubMenus.Exists(item)) menuItem.SubMenus.RemoveEx(item);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Parses the text after the last '|'. If that text is empty or not a number, TryParse
        // leaves 0, so "no row" and "row 0" both return 0.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            var splittedUID = menuEvent.MenuUID.Split('|');
            var result = 0;
            int.TryParse(splittedUID.Last(), out result);
            return result;
        }

        // Called when the parent form is activated. It brings the child relations form to the
        // front if one is recorded.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            try
            {
                DataSources ds=null;
                UserDataSources uds=null;
                UserDataSource udsChild=null;
                try
                {
                    ds = itemEvent.CurrentForm.DataSources;
                    uds = ds.UserDataSources;
                    try
                    {
                        udsChild = uds.Item("ChildFrmID");
                        var childFormID = udsChild.Value.Trim();
                        // No child form is recorded, so there is nothing to select.
                        if (string.IsNullOrWhiteSpace(childFormID)) return;
                        // Any failure here is swallowed, such as a missing data source or a child
                        // form that is already closed. Activating the parent then simply does
                        // nothing.
                        ConnectionHolder.Application.Forms.Item(childFormID).Select();
                    }
                    catch { }
                }
                finally
                {
                    // Releases the COM objects in finally, so they are freed even after the early
                    // return or a swallowed error.
                    Memory.ReleaseComObject(ds,uds,udsChild);
                }

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        #region ChooseFromLists
        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        #endregion
    }
}
