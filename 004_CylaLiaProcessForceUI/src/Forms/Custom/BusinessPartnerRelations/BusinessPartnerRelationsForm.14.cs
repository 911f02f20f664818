/*
 * Sets up a business-partner relations form and manages its context-menu entries and its link to a
 * parent form. Menu entry UIDs are built as "DORBEFEN_BusinessPartnerRel|formTypeEx|matrix|row",
 * so the creation, removal and row-parsing helpers depend on one shared format. Removal must be
 * given the same arguments that were used at creation so that it rebuilds the same UID. Parent and
 * child forms find each other through the "ParentUID" and "ChildFrmID" user data sources.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using PMenuEvent = CylaLia.Core.UI.Events.PMenuEvent;
using Application = SAPbouiCOM.Application;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new[] {"DORBEFEN_BusinessPartnerRel"}, RequiredLicenceType.BusinessPartnerRelations, RequiredLicenceType.Standard)]
    public class BusinessPartnerRelationsForm: AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {
        }

        // Sets the "iprBPRel" grid to show combo box descriptions, then hides and freezes the
        // form; this method never undoes either. Any failure shows a status bar message and
        // registers the error instead of throwing.
        public override void InitializeForm(Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);

                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public static string GetParentFormId(Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        // Joins formTypeEx and matrix into one key, so formTypeEx "139", matrix "38" and row 3
        // give the UID "DORBEFEN_BusinessPartnerRel|139|38|3". A null row leaves the last field
        // empty.
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
            }
            catch (Exception exception)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
        }
        // When called directly without a matrix, the UID has only three fields, with formTypeEx in
        // the middle.
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception exception)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
        }
        // Must get the same formTypeEx, matrix and row that were passed to InitContextMenu, or the
        // rebuilt UID will not match and nothing is removed.
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (Exception exception)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                string uid = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // The existence check makes removing an entry that was never added, or was already
                // removed, do nothing.
                if (menuItem.SubMenus.Exists(uid))
                    menuItem.SubMenus.RemoveEx(uid);
            }
            catch (Exception exception)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
            }
        }
        // Reads back the row that InitContextMenu put in the menu UID when a context menu item is
        // chosen.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            var menuUid = menuEvent.MenuUID;
            var ids = menuUid.Split('|');
            // The row is always the last '|' field of the menu UID built by InitContextMenu; if it
            // is missing or not a number, e.g. "DORBEFEN_BusinessPartnerRel|X|" from a null row, this
            // returns 0.
            int.TryParse(ids.Last(), out var rowPosition);

            return rowPosition;
        }

        // Handles activation of a parent form by bringing its linked child form, if any, to the
        // front.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource frmDataSource = null;
            UserDataSources uds = null;
            UserDataSource childUDS = null;

            try
            {
                frmDataSource = itemEvent.CurrentForm.DataSources;
                uds = frmDataSource.UserDataSources;

                // Every error in the lookup and selection is swallowed, for example a missing
                // "ChildFrmID" data source or a child form that is no longer open.
                try
                {
                    childUDS = uds.Item("ChildFrmID");

                    string childId = childUDS.Value.Trim();

                    // An empty value means no child form is linked, so there is nothing to select.
                    if (string.IsNullOrWhiteSpace(childId)) return;

                    ConnectionHolder.Application.Forms.Item(childId).Select();

                }
                catch
                {
                }
            }
            finally
            {
                // This runs on every path, including the early return, and receives null for any
                // object that was never fetched.
                Memory.ReleaseComObject(frmDataSource, uds, childUDS);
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
