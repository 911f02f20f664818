/*
 * Builds and sets up an SAP Business One business partner relations form, and gives other forms
 * static helpers to link to it. Callers add and remove a context menu entry whose UID has the form
 * "DORBEFEN_BusinessPartnerRel|formTypeEx|matrix|row", and GetRowNumberMenuEvent reads the row
 * back from the last segment. The parent and child forms find each other through the user data
 * sources ParentUID and ChildFrmID, which OnParentFormActivate uses to bring the child forward.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.BusinessObjects;
using CylaLia.ProcessForce.BusinessObjects.BBB;
using CylaLia.ProcessForce.DAL;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    /// <summary>
    /// The attribute ties this initializer to its form type, XML layout, data source name and the
    /// two accepted licence types.
    /// </summary>
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.Enterprise, RequiredLicenceType.Standard)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl)
        {

        }      

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Makes the grid item iprBPRel show combo box descriptions rather than raw values.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // Hides the form and suspends its redraw; both stay in effect after this method
                // returns until other code changes them.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // Setup errors are shown on the status bar and also registered, so the form can
                // still open half set up.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            // ParentUID holds the UID of the form that opened this one, trimmed of padding.
            var result = form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            return result;
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Joins form type and matrix with '|', so "F" and "M" with row 3 give the menu UID
                // "DORBEFEN_BusinessPartnerRel|F|M|3".
                InitContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // A null row makes the final segment empty, for example
                // "DORBEFEN_BusinessPartnerRel|F|M|".
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                // The UID must be built exactly as in InitContextMenu with the same arguments, or
                // the entry is not found and stays in place.
                string UID = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // RemoveEx runs only when the entry exists, so removing a menu that was never
                // added does nothing.
                if (menuItem.SubMenus.Exists(UID))
                {
                    menuItem.SubMenus.RemoveEx(UID);
                }
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] splitUID = menuEvent.MenuUID.Split('|');
            int rowNum = 0;
            // If the last segment is not a number, such as the empty segment from a null row,
            // TryParse leaves rowNum at 0, the same result as row 0.
            int.TryParse(splitUID.Last(), out rowNum);
            var result = rowNum;
            return result;
        }
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            SAPbouiCOM.DataSource ds = null;
            SAPbouiCOM.UserDataSources uds = null;
            SAPbouiCOM.UserDataSource ChildFormId = null;
            try
            {
                ds = itemEvent.CurrentForm.DataSources;
                uds = ds.UserDataSources;
                try
                {
                    // ChildFrmID holds the UID of the open child form, or blank when there is
                    // none.
                    ChildFormId = uds.Item("ChildFrmID");
                    var childformUID = ChildFormId.Value.Trim();

                    if (string.IsNullOrWhiteSpace(childformUID)) { return; }

                    // A missing data source or an already closed child form throws here, and the
                    // empty catch below ignores it.
                    ConnectionHolder.Application.Forms.Item(childformUID).Select();
                }
                catch
                {
                }
            }
            finally
            {
                // Runs on every path, including the early return, so the COM references are always
                // released.
                Core.DI.Tools.Memory.ReleaseComObject(ds, uds, ChildFormId);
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
