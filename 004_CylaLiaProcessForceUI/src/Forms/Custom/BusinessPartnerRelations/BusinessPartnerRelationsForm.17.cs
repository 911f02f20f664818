/*
 * Sets up the business partner relations form and supplies static helpers that host forms use to
 * add and remove its context-menu entry and to bring a child form forward. The menu entry UID
 * joins a fixed prefix, the form type (optionally with a matrix name) and an optional row with
 * "|". GetRowNumberMenuEvent reads the row back from the last segment of a clicked menu's UID, so
 * the add, dispose and parse helpers must keep the same layout. Parent and child forms are linked
 * through user data sources that hold form UIDs.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] {"DORBEFEN_BusinessPartnerRel"}, RequiredLicenceType.Custom1024, RequiredLicenceType.Standard)]
    public class BusinessPartnerRelationsForm : Core.UI.Forms.AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {
           
        }

        // Shows combo box descriptions in the "iprBPRel" grid, then leaves the form hidden and
        // frozen. Any error is shown on the status bar and registered rather than rethrown.
        public override void InitializeForm(Form form)
        {
            try
            {
                CylaLia.Core.UI.Tools.UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception e)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        // Returns the parent form UID stored in the "ParentUID" user data source, trimmed of
        // surrounding whitespace.
        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Folds the matrix into the form-type segment, so form type "FT", matrix "grid"
                // and row 3 give "DORBEFEN_BusinessPartnerRel|FT|grid|3".
                InitContextMenu(formTypeEx + "|" + matrix, creationManager, row);
            }
            catch (Exception exc)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The row is placed last so that GetRowNumberMenuEvent can parse it from the final
                // segment.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception exc)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                // Joins form type and matrix the same way as the matching InitContextMenu
                // overload, so the UID built for removal equals the one that was added.
                DisposeContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
            }
            catch (Exception exc)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                // This UID must be built exactly like the one in AddNewMenu, or the entry is never
                // found. With a null row it ends in an empty segment, such as
                // "DORBEFEN_BusinessPartnerRel|FT|".
                string uid = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // Checking first means that disposing an entry that was never added, or was
                // already removed, does nothing.
                if (menuItem.SubMenus.Exists(uid))
                {
                    menuItem.SubMenus.RemoveEx(uid);
                }
            }
            catch (Exception exc)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            var splittedUID = menuEvent.MenuUID.Split(new[] { '|' });
            int i = 0;
            // Only the last "|" segment is read, so "DORBEFEN_BusinessPartnerRel|FT|grid|3" yields 3.
            // When that segment is empty (the menu was built with a null row) or not numeric,
            // TryParse leaves 0.
            int.TryParse(splittedUID.Last(), out i);
            return i;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource ds = null;
            UserDataSources uds = null;
            UserDataSource childFormUid = null;
            try
            {
                ds = itemEvent.CurrentForm.DataSources;
                uds = ds.UserDataSources;
                try
                {
                    // A missing "ChildFrmID" data source, a blank value or a child form that no
                    // longer exists all end in the empty catch, so activating the parent never
                    // fails because of the child.
                    childFormUid = uds.Item("ChildFrmID");
                    string frmID = childFormUid.Value.Trim();
                    if (!String.IsNullOrWhiteSpace(frmID))
                        Core.Connection.ConnectionHolder.Application.Forms.Item(frmID).Select();
                }
                catch { }
            }
            finally
            {
                // Runs even after a failure; any wrapper not yet obtained is still null when it is
                // passed here.
                Core.DI.Tools.Memory.ReleaseComObject(ds, uds, childFormUid);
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
