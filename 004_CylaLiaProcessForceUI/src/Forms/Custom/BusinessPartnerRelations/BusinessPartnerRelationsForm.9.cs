/*
 * Sets up a business partner relations form, loaded from an XML definition under a licence
 * requirement, and provides static helpers that other forms use to link to it. When the form
 * initializes, its grid shows combo box descriptions, and then the form is hidden and frozen. The
 * helpers build and remove context menu entries whose ids join a fixed prefix, a form type or
 * matrix key, and an optional row. They also recover that row from a clicked menu id and read the
 * parent form id kept in a user data source. When a parent form is activated, they bring its
 * recorded child form to the front.
 */
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Events;
using System.Linq;
using CylaLia.Core.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{

    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml",
        new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.ProcessForceEnterprise,RequiredLicenceType.ProcessForce)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        #region Public Constructors

        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl) { }

        #endregion Public Constructors

        #region Public Methods

        // Errors are shown on the status bar and registered, not rethrown. A failure therefore
        // leaves the form partly set up; for example, if the "iprBPRel" item is missing, the form
        // stays visible and unfrozen.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // The form is hidden and frozen after the grid setup, and nothing in this method
                // shows or unfreezes it again.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
        #endregion Public Methods

        #region Forms Tools

        #region ParentFormID

        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            // The stored id is trimmed before it is returned, so padding in the user data source
            // value never reaches callers.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        #endregion ParentFormID

        #region ContextMenuAdding

        // Joins form type and matrix into one key so the final id has four segments, e.g.
        // "DORBEFEN_BusinessPartnerRel|150|grid|0".
        public static void InitContextMenu(string formTypeEx, string matrix,
                ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // Menu id is "DORBEFEN_BusinessPartnerRel|formTypeEx|row", e.g.
                // "DORBEFEN_BusinessPartnerRel|139|matrix1|3"; a null row leaves the last segment
                // empty.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx,
                    row), "DORBEFEN_BusinessPartnerRelations" , ContextMenuManagerCreation.MenuType.Default);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        // Callers must pass the same form type, matrix and row as they gave InitContextMenu,
        // because the id is rebuilt the same way and an id that does not match is simply not
        // found.
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                string menuId = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // Removing is done only when the entry exists, so disposing twice or disposing a
                // menu that was never added does nothing.
                if (menuItem.SubMenus.Exists(menuId))
                {
                    menuItem.SubMenus.RemoveEx(menuId);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        // The row comes from the last segment of the menu id, so "...|matrix1|7" gives 7. A menu
        // added with a null row has an empty last segment, so TryParse fails and the result is 0,
        // the same as row 0.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] splittedMenuId = menuEvent.MenuUID.Split('|');
            int subMenuRowNum = 0;
            int.TryParse(splittedMenuId.Last(), out subMenuRowNum);
            return subMenuRowNum;
        }

        #endregion ContextMenuAdding

        // An empty or whitespace "ChildFrmID" means there is no child form, and nothing happens.
        // The inner catch swallows any failure, such as a missing data source or a child form that
        // is already closed, so activation never raises an error. The finally block releases the
        // COM objects even on the early return.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            SAPbouiCOM.DataSources ds = null;
            SAPbouiCOM.UserDataSources ufds = null;
            SAPbouiCOM.UserDataSource csourceUdt = null;
            try
            {
                ds = itemEvent.CurrentForm.DataSources;
                ufds = ds.UserDataSources;
                try
                {
                    csourceUdt = ufds.Item("ChildFrmID");
                    string sourceUID = csourceUdt.Value.Trim();
                    if (string.IsNullOrWhiteSpace(sourceUID))
                        return;
                    ConnectionHolder.Application.Forms.Item(sourceUID).Select();
                }
                catch
                {
                }
            }
            finally
            {
                Memory.ReleaseComObject(ds, ufds, csourceUdt);
            }
        }
        #endregion Forms Tools

        #region ChooseFromLists

        // Has no members beyond a parameterless constructor.
        internal class ChooseFromLists
        {
            #region Methods

            public ChooseFromLists()
            {
            }

            #endregion Methods
        }

        #endregion ChooseFromLists
    }
}
