/*
 * Prepares a business partner relations form and offers static helpers that other forms use to
 * add, remove and read a per-row context menu entry. Every entry UID follows
 * "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<matrix>|<row>". The add and remove helpers must build
 * the same string, and GetRowNumberMenuEvent reads the row back from its last segment. A parent
 * form stores the child form's UID in the "ChildFrmID" user data source, and activating the parent
 * selects that child.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using DataTable = System.Data.DataTable;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm(@"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.BusinessPartner, RequiredLicenceType.BusinessPartnerRelations)]
    public class BusinessPartnerRelationsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl)
            : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Passes the "iprBPRel" grid to the helper that handles combo box descriptions for
                // grids.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // visibility must be set to false here, not in XML
                form.Visible = false;
                // Freezing suspends redrawing while the form is hidden, so the steps that follow
                // don't repaint it piece by piece.
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // If the grid step throws, Visible and Freeze are skipped, so the form is left
                // visible and unfrozen.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Joins the matrix into the form type segment, so the UID becomes e.g.
                // "DORBEFEN_BusinessPartnerRel|frm|grid|5". The named row argument selects the
                // shorter overload.
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row: row);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // A null row interpolates as an empty last segment, e.g.
                // "DORBEFEN_BusinessPartnerRel|frm|grid|", which GetRowNumberMenuEvent reads as 0.
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row: row);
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
                // Menu UID is "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<row>"; it must match the UID
                // built in InitContextMenu, or the entry is never found and stays in the menu.
                string pathName = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // The Exists check makes removing an entry that was never added, or removing it
                // twice, do nothing.
                if (menuItem.SubMenus.Exists(pathName))
                    menuItem.SubMenus.RemoveEx(pathName);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // return active row number
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            // The row is the last segment of the UID, e.g. "DORBEFEN_BusinessPartnerRel|frm|grid|5"
            // gives 5.
            string[] splitUID = menuEvent.MenuUID.Split('|');
            int row = 0;
            // An empty or non-numeric last segment makes TryParse fail and return 0, so row 0
            // can't be told apart from no row.
            int.TryParse(splitUID.Last(), out row);
            return row;
        }

        // Treats the event's current form as the parent and brings the child form whose UID it
        // stores to the front.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource dataSources = null;
            UserDataSources userDataSources = null;
            UserDataSource userDataSource = null;
            try
            {
                dataSources = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSources.UserDataSources;
                try
                {
                    userDataSource = userDataSources.Item("ChildFrmID");
                    string id = userDataSource.Value.Trim();
                    // An empty UID means there is no child to select. The early return still runs
                    // the finally block.
                    if (string.IsNullOrWhiteSpace(id)) return;
                    // Any exception here, such as a stored UID naming a form that no longer
                    // exists, is swallowed by the inner catch.
                    ConnectionHolder.Application.Forms.Item(id).Select();
                }
                catch
                {
                    // sometimes userDataSource could not be find, because new window is preparing
                }
            }
            finally
            {
                // Runs on every exit path, including the early return. Wrappers never assigned
                // because an earlier step failed are passed as null.
                Memory.ReleaseComObject(dataSources, userDataSources, userDataSource);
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
