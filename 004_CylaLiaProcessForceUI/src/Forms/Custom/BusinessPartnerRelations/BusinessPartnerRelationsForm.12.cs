/*
 * Loads and prepares the business partner relations form, and provides static helpers for other
 * forms that host its context menu entry. The attribute links the class to a form type, an XML
 * form definition and licence types. Menu entries get a UID built from form type, optional matrix
 * and optional row, so the add and remove helpers must be called with the same values, and the row
 * can later be read back from the UID. A separate helper, run when a parent form is activated,
 * brings its linked child form to the front.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using System;
using System.Linq;

#pragma warning disable 1591
namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.BusinessPartnerRelations, RequiredLicenceType.Standard)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Makes the grid "iprBPRel" show combo box descriptions rather than raw values.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // The form ends initialization hidden and frozen; nothing in this method shows or
                // unfreezes it.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (System.Exception error)
            {
                // Failures are shown on the status bar and registered, but not rethrown, so
                // loading continues with a partly set up form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", error.Message);
                ExceptionHandler.RegisterError(error.Message, true, error);
            }
        }

        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            // The parent form's UID is kept in the "ParentUID" user data source; trimming strips
            // any padding around it.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Joining the matrix into the form-type segment gives a UID such as
                // "DORBEFEN_BusinessPartnerRel|form|grid|7", which DisposeContextMenu with the
                // same form type, matrix and row will rebuild.
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
            }
            catch (System.Exception error)
            {
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // A null row becomes an empty last segment, e.g.
                // "DORBEFEN_BusinessPartnerRel|form|", while row 3 gives
                // "DORBEFEN_BusinessPartnerRel|form|3".
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (System.Exception error)
            {
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (System.Exception error)
            {
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                string menyUid = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // Checking Exists first means removing an entry that was never added does nothing.
                if (menuItem.SubMenus.Exists(menyUid))
                    menuItem.SubMenus.RemoveEx(menyUid);
            }
            catch (System.Exception error)
            {
                ExceptionHandler.RegisterErrorAndDisplay(error.Message, true, error);
            }
        }

        // The row number is the last '|' segment of the menu UID built by InitContextMenu, e.g.
        // "DORBEFEN_BusinessPartnerRel|form|grid|7" gives 7. A menu added with no row ends in an
        // empty segment, so parsing fails and this returns 0.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] eventSplit = menuEvent.MenuUID.Split('|');
            int res = 0;
            int.TryParse(eventSplit.Last(), out res);
            return res;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            SAPbouiCOM.DataSources dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            SAPbouiCOM.UserDataSource childFrmUid = null;
            try
            {
                dataSource = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSource.UserDataSources;
                try
                {
                    // "ChildFrmID" holds the UID of the child form opened from this parent; a
                    // blank value means there is none to bring forward.
                    childFrmUid = userDataSources.Item("ChildFrmID");
                    string formUid = childFrmUid.Value.Trim();
                    if (string.IsNullOrWhiteSpace(formUid))
                        return;
                    ConnectionHolder.Application.Forms.Item(formUid).Select();
                }
                catch
                { }
            }
            finally
            {
                // Runs on the early return too, releasing the COM wrappers taken from the form.
                Memory.ReleaseComObject(dataSource, userDataSources, childFrmUid);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
