/*
 * Registers an SAP Business One form through the LoadForm attribute and gives other forms static
 * helpers to add, find and remove a context menu entry for business partner relations. The menu
 * UID packs a form type, a matrix id and a row, so creating, removing and reading the row back all
 * depend on one string layout. InitializeForm prepares the grid and then leaves the form hidden
 * and frozen. OnParentFormActivate brings forward the form whose UID is stored in the activated
 * form's "ChildFrmID" user data source.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.BusinessPartnerRelations, RequiredLicenceType.Standard)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Item throws if "iprBPRel" is missing; the catch below reports that as an
                // initialization error.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // The form is left hidden and frozen, so it neither shows nor redraws until
                // Visible and Freeze(false) are set.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception InitEx)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", InitEx.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(InitEx.Message, true, InitEx);
            }
        }
        public static string GetParentFormId(Form form)
        {
            // Throws if "ParentUID" does not exist, and nothing here catches it. Trim removes
            // surrounding whitespace so the value can be used as a form UID.
            string parentFormId = form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            return parentFormId;
        }
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Joins form type and matrix, e.g. "139" and "iprBPRel" become "139|iprBPRel",
                // before the shared UID format is applied.
                InitContextMenu(string.Format("{0}|{1}",formTypeEx, matrix), creationManager, row);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }

        }
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The menu UID is "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<row>", e.g.
                // "DORBEFEN_BusinessPartnerRel|139|iprBPRel|3"; DisposeContextMenu must build the
                // same string to find it, and GetRowNumberMenuEvent reads the row from its last
                // segment.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                // Must join the parts exactly as InitContextMenu does, or the UID check below
                // never matches.
                DisposeContextMenu(string.Format("{0}|{1}",formTypeEx,matrix),  menuItem,  row);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                // A null row formats as an empty segment, e.g.
                // "DORBEFEN_BusinessPartnerRel|139|iprBPRel|".
                var uid = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // The Exists check makes removing a menu that was never added, or was already
                // removed, do nothing.
                if (menuItem.SubMenus.Exists(uid))
                    menuItem.SubMenus.RemoveEx(uid);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            var rowNo = 0;
            var menu = menuEvent.MenuUID.Split('|');
            // If the last segment is empty or not a number, TryParse sets rowNo to 0. A UID built
            // without a row therefore reads the same as row 0.
            int.TryParse(menu.Last(), out rowNo);
            return rowNo;
        }
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSources dataSources = null;
            UserDataSources userDataSources = null;
            UserDataSource userDataSource = null;
            try
            {
                dataSources = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSources.UserDataSources;
                string parentFormId;
                try
                {
                    userDataSource = userDataSources.Item("ChildFrmID");
                    parentFormId = userDataSource.Value.Trim();
                    // An empty id means no linked form is recorded, so nothing is selected.
                    if (string.IsNullOrWhiteSpace(parentFormId))
                        return;
                    // Any failure here is swallowed, such as a missing data source or a form that
                    // is already closed, so activation goes on without a selection.
                    ConnectionHolder.Application.Forms.Item(parentFormId).Select();

                }
                catch (Exception)
                {
                }
            }
            finally
            {
                // Runs on every exit, including the early return, so each COM wrapper obtained
                // above is released. Ones never assigned are still null.
                Memory.ReleaseComObject(dataSources, userDataSources, userDataSource);
            }
        }

        internal class ChooseFromLists
        {
        }
    }

}
