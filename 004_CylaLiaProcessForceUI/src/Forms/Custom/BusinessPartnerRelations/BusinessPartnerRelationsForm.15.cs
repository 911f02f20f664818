/*
 * Holds the setup for a business partner relations form and static helpers that other forms call
 * to attach it through a context menu. The constructor passes the application to the base
 * initializer. InitializeForm prepares the grid and leaves the form hidden and frozen. The menu
 * helpers build one UID from the form type, an optional matrix and a row, and use it both to add
 * and to remove an injected submenu; GetRowNumberMenuEvent reads the row back from that UID.
 * OnParentFormActivate brings forward the child form whose UID the activated form stores in a user
 * data source.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Generic;
using SAPbouiCOM;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Menu;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    /// <summary>
    /// LoadForm pairs the form type string with its XML definition path, one further identifier and
    /// two licence types.
    /// </summary>
    [LogAspect(typeof(CylaLia.Core.Logger.LogAspect))]
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.PFADV, RequiredLicenceType.PFPRO)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl)
            : base(appl)
        {
        }

        // On success the form stays invisible and frozen, and nothing in this method undoes
        // either.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);

                form.Visible = false;
                form.Freeze(true);
            }
            catch (System.Exception e)
            {
                // Errors are shown on the status bar and registered rather than rethrown, so the
                // caller carries on either way.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public static string GetParentFormId(Form form)
        {
            string parentFormId;
            // Reads the trimmed value of the ParentUID user data source.
            parentFormId = form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            return parentFormId;
        }

        // Joins type and matrix before delegating, so type "F", matrix "M" and row 3 give the UID
        // "DORBEFEN_BusinessPartnerRel|F|M|3".
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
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
                // The UID must be built exactly as in DisposeContextMenu, or that method will not
                // find this entry to remove it.
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.Injection);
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
                // Same joining as in InitContextMenu, so add and remove stay paired only when both
                // get the same type, matrix and row.
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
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
                var uid = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // Checking Exists first means disposing a menu that was never added, or was
                // already removed, does nothing.
                if (menuItem.SubMenus.Exists(uid))
                {
                    menuItem.SubMenus.RemoveEx(uid);
                }
            }
            catch (System.Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            // Menu UIDs have the form "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<matrix>|<row>", so
            // the row is always the last segment after the final '|'.
            var menuUid = menuEvent.MenuUID.Split('|');
            var rowAsInt = 0;
            // A null row is formatted as an empty segment, for example
            // "DORBEFEN_BusinessPartnerRel|F|M|", which fails to parse and yields 0, the same result
            // as row 0.
            int.TryParse(menuUid.Last(), out rowAsInt);
            return rowAsInt;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            SAPbouiCOM.UserDataSource parentUID = null;
            try
            {
                // Reads the activated form's data sources, where the child form's UID is kept
                // under ChildFrmID.
                dataSource = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSource.UserDataSources;
                try
                {
                    parentUID = userDataSources.Item("ChildFrmID");
                    var activeForm = parentUID.Value.Trim();
                    // An empty value means no child form is recorded, so there is nothing to
                    // select.
                    if (string.IsNullOrWhiteSpace(activeForm))
                        return;
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(activeForm).Select();
                }
                catch
                {
                    // Any failure, such as a missing data source or a child form that can no
                    // longer be found, is ignored without a message.
                    return;
                }
            }
            finally
            {
                // Runs on every path, including early returns, and may be given objects that are
                // still null if an earlier step failed.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource, userDataSources, parentUID);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
