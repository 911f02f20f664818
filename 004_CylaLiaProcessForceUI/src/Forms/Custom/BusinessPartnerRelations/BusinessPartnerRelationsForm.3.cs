/*
 * Sets up a SAP Business One form and provides static helpers for a context menu entry that other
 * forms use to reach business partner relations. InitializeForm prepares the grid's combo display,
 * then hides and freezes the form. The InitContextMenu and DisposeContextMenu overloads that take
 * a matrix join it to the form type and pass the result to the single-key overloads. Those
 * overloads build the same menu id, so a menu added by one can be removed by the other.
 * GetRowNumberMenuEvent reads the row back from a clicked menu id, and OnParentFormActivate brings
 * a linked child form to the front when its parent is activated.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.ProcessForce.UI.Forms.Base;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.FormTools;
using System;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Events;
using System.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom.CalculateWorkbenchFormControls;
namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [CylaLia.Core.UI.Attributes.LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.ProcessForceBaseProductLicence, RequiredLicenceType.ProcessForceLicence)]

    public class BusinessPartnerRelationsForm : CylaLia.Core.UI.Forms.AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(SAPbouiCOM.Application application)
        : base(application)
        { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

            try
            {
                // This runs before hiding and freezing. If the item "iprBPRel" is missing, Item
                // throws, the error is shown and registered, and the form is left visible and
                // unfrozen.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #region Menu

        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            // The form must define a "ParentUID" user data source; the value is trimmed, so
            // padding stored with it does not reach callers.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Joining with '|' makes the matrix its own segment, which matches the key
                // DisposeContextMenu builds from the same arguments.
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
                // The menu id is "DORBEFEN_BusinessPartnerRel|<formTypeEx>|<row>". For example, form
                // "139", matrix "38" and row 3 give "DORBEFEN_BusinessPartnerRel|139|38|3".
                // GetRowNumberMenuEvent relies on the row being the last segment.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.MenuItem);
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
                // This is built exactly as in InitContextMenu. A null row formats as an empty last
                // segment, giving for example "DORBEFEN_BusinessPartnerRel|139|38|". The Exists
                // check means that removing a menu that was never added does nothing.
                string menuUID = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                if (menuItem.SubMenus.Exists(menuUID))
                    menuItem.SubMenus.RemoveEx(menuUID);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] ar = menuEvent.MenuUID.Split('|');
            int rowNo = 0;
            // The TryParse result is ignored. An empty last segment (from a null row) or a
            // non-numeric one leaves rowNo at 0, so it cannot be told apart from row 0.
            int.TryParse(ar.Last(), out rowNo);
            return rowNo;
        }



        // The UID of the child form is read from the activated form's "ChildFrmID" user data
        // source; a blank value returns without selecting anything.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource dataSource = null;
            UserDataSources userDataSources = null;
            UserDataSource childUID = null;
            try
            {
                dataSource = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSource.UserDataSources;
                // The empty catch swallows every failure here, such as a missing data source or a
                // child form that has already closed, so activating the parent is never
                // interrupted.
                try
                {
                    childUID = userDataSources.Item("ChildFrmID");
                    string formUID = childUID.Value.Trim();
                    if (string.IsNullOrWhiteSpace(formUID))
                        return;
                    Core.Connection.ConnectionHolder.Application.Forms.Item(formUID).Select();
                }
                catch
                {
                }
            }
            finally
            {
                // This runs on every path, including the early return for a blank UID, and
                // receives whichever wrappers were obtained before a failure.
                Core.DI.Tools.Memory.ReleaseComObject(dataSource, userDataSources, childUID);
            }
        }
        #endregion Menu
        #region ChooseFromLists

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
        #endregion ChooseFromLists
    }
}
