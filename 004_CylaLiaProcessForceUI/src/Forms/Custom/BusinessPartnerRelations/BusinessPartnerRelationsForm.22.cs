/*
 * Provides a SAP Business One UI form for business partner relations and static helpers that other
 * forms call. The helpers add and remove a context menu entry on another form's matrix, read the
 * row back from the menu id, and move focus from a parent form to its linked child form. Creation
 * and disposal build the menu id the same way, so both must get the same formTypeEx, matrix and
 * row. Parent and child forms are linked through user data sources: "ParentUID" on this form and
 * "ChildFrmID" on the parent.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Forms;
using CylaLia.Core.DI.Services;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.ExceptionsHandling;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Matrix;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Queries;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Exceptions;
using SAPbouiCOM;
using DataTable = SAPbouiCOM.DataTable;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.BusinessPartnerRelations, RequiredLicenceType.ProcessForce)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {

        }

        public override void InitializeForm(Form form)
        {
            try
            {

                // Makes the "iprBPRel" grid's combo boxes show their descriptions. If this call
                // throws, the form is neither hidden nor frozen.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // Leaves the form hidden and with drawing frozen when initialization ends. Nothing
                // in this method shows or unfreezes it again.
                form.Visible = false;
                form.Freeze(true);
                
            }
            catch (Exception Ex)
            {
                // On failure, the error is shown on the status bar and also registered with the
                // exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", Ex.Message);
                ExceptionHandler.RegisterError(Ex.Message, true, Ex);

            }
        }

        // Returns the trimmed "ParentUID" value. It is blank if the value was never set.
        public static string GetParentFormId(Form form) => form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();

        // Joins formTypeEx and matrix into one key, then passes it on. For example, "X" and "mtx"
        // become "X|mtx".
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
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
                // With key "X|mtx" and row 3, the id is "DORBEFEN_BusinessPartnerRel|X|mtx|3". A
                // null row leaves the last segment empty.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Builds the same "formTypeEx|matrix" key as creation, so removal finds the same entry.
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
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
                string itemID = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // The Exists check means calling RemoveEx when the entry was never added, or was
                // already removed, does nothing.
                if (menuItem.SubMenus.Exists(itemID))
                    menuItem.SubMenus.RemoveEx(itemID);

            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Menu ids are built as "DORBEFEN_BusinessPartnerRel|formTypeEx|matrix|row", so the last
        // segment holds the row. When the menu was created without a row, that segment is empty,
        // TryParse fails and 0 is returned, so 0 also means "no row".
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] data = menuEvent.MenuUID.Split('|');
            int row = 0;
            int.TryParse(data.Last(), out row);
            return row;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            try
            {
                DataSource dataSources = null;
                UserDataSources dataBindings = null;
                UserDataSource dataSource = null;
                try
                {
                    dataSources = itemEvent.CurrentForm.DataSources;
                    dataBindings = dataSources.UserDataSources;
                    try
                    {
                        // "ChildFrmID" holds the UID of the child form opened from this parent. A
                        // blank value means no child is linked.
                        dataSource = dataBindings.Item("ChildFrmID");
                        string childFrmId = dataSource.Value.Trim();
                        if (string.IsNullOrWhiteSpace(childFrmId))
                            return;
                        // Selecting the child form moves focus to it whenever the parent is
                        // activated.
                        ConnectionHolder.Application.Forms.Item(childFrmId).Select();
                        return;
                    }
                    catch
                    {
                        //skip
                    }
                }
                finally
                {
                    // Runs on every path, including both returns, so the COM references are
                    // released each time the method runs.
                    Memory.ReleaseComObject(dataSources, dataBindings, dataSource);
                }
            }
            catch (Exception Ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(Ex.Message, true, Ex);
            }
        }

        internal class ChooseFromLists
        {

        }
    }
}
