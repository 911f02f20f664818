/*
 * Sets up the business partner relations form and gives static helpers that its parent forms call.
 * Context-menu entries are keyed by a pipe-joined UID,
 * "DORBEFEN_BusinessPartnerRel|formTypeEx[|matrix]|row", which both the add and remove helpers
 * build the same way. The row number is later read back from the last segment of the clicked
 * menu's UID. When a parent form is activated, the child form whose ID is stored in the parent's
 * "ChildFrmID" user data source is brought to the front.
 */
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm(@"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml",
        new[] { "DORBEFEN_BusinessPartnerRel" }, (RequiredLicenceType)1024, (RequiredLicenceType)1)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl){}

        public override void InitializeForm(Form form)
        {
            try
            {
                // Shows combo box descriptions in the "iprBPRel" grid, then leaves the form hidden
                // and frozen; this method undoes neither.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                // Errors are shown on the status bar and registered, not rethrown, so form loading
                // goes on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public static string GetParentFormId(Form form)
        {
            // Needs a "ParentUID" user data source on the form; surrounding spaces are trimmed
            // off.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager,
            int? row = null)
        {
            try
            {
                // Joins the form type and matrix into one segment, e.g. "139", "38", row 3 gives
                // "DORBEFEN_BusinessPartnerRel|139|38|3".
                InitContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The UID is "DORBEFEN_BusinessPartnerRel|formTypeEx|row". A null row leaves a
                // trailing empty segment, so each row gets its own entry.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row),
                    "DORBEFEN_BusinessPartnerRelations", (ContextMenuManagerCreation.MenuType)1);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        
        public static void DisposeContextMenu(string formTypeEx, string matrix, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                // Builds the UID the same way as InitContextMenu, so it must get the same form
                // type, matrix and row to find the entry.
                DisposeContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }
        
        public static void DisposeContextMenu(string formTypeEx, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                string uid = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // Removal only runs when the entry exists, so a second call with the same
                // arguments does nothing.
                if (menuItem.SubMenus.Exists(uid)) menuItem.SubMenus.RemoveEx(uid);
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static int GetRowNumberMenuEvent(Core.UI.Events.PMenuEvent menuEvent)
        {
            var row = 0;
            // "…|38|3" gives 3; a trailing empty segment from a null row fails to parse and gives
            // 0, the same as row 0.
            int.TryParse(menuEvent.MenuUID.Split('|').Last(), out row);
            return row;
        }

        public static void OnParentFormActivate(Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                DataSource dataSource = null;
                UserDataSources userDataSources = null;
                UserDataSource uds = null;

                try
                {
                    dataSource = itemEvent.CurrentForm.DataSources;
                    userDataSources = dataSource.UserDataSources;

                    try
                    {
                        uds = userDataSources.Item("ChildFrmID");
                        string childFrmID = uds.Value.Trim();
                        // An empty ChildFrmID means no child form is open, so nothing is selected;
                        // the finally block still runs.
                        if (string.IsNullOrWhiteSpace(childFrmID)) return;

                        // Any failure here, such as a missing data source or a closed child form,
                        // is caught and ignored below.
                        ConnectionHolder.Application.Forms.Item(childFrmID).Select();
                    }
                    catch
                    {
                        //ignored
                    }
                }
                finally
                {
                    // Releases the COM objects on every path, including the early return.
                    Memory.ReleaseComObject(dataSource, userDataSources, uds);
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
