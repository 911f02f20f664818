/*
 * Defines the initializer for the business partner relations form and static helpers that the
 * parent forms call. Context menu entries get the UID
 * "DORBEFEN_BusinessPartnerRel|formType|matrix|row", built the same way by both the add and remove
 * helpers so they match. GetRowNumberMenuEvent reads the row back from the last segment of a
 * clicked menu UID. When a parent form is activated, the child form whose UID is stored in that
 * parent's "ChildFrmID" data source is selected.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new[] {"DORBEFEN_BusinessPartnerRel"}, RequiredLicenceType.ProcessForce, RequiredLicenceType.ProcessForceAdvanced)]
    public class BusinessPartnerRelationsForm: AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl) { }

        // Sets the grid item "iprBPRel" to show combo box descriptions, then hides and freezes the
        // form. Any exception is shown on the status bar and registered, not rethrown.
        public override void InitializeForm(Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }


        }

        // The ID is read from the "ParentUID" user data source, with whitespace trimmed.
        public static string GetParentFormId(Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        // Joins form type and matrix with '|' before delegating, so the menu UID gains a matrix
        // segment ahead of the row.
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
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
                // A null row leaves the last segment empty, for example
                // "DORBEFEN_BusinessPartnerRel|form|matrix|".
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations");
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Must compose the UID exactly as InitContextMenu does, or the removal will not find the
        // added entry.
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }
        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                var menuUid = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // The existence check means a missing entry is skipped rather than passed to
                // RemoveEx.
                if(menuItem.SubMenus.Exists(menuUid))
                    menuItem.SubMenus.RemoveEx(menuUid);
            }
            catch (Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }


        // Only the last '|' segment is parsed. For example, "DORBEFEN_BusinessPartnerRel|F|M|3"
        // gives 3, while an empty or non-numeric segment gives 0, because a failed TryParse sets
        // Row to 0.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] menuUIDSplitted = menuEvent.MenuUID.Split('|');
            int Row = 0;
            int.TryParse(menuUIDSplitted.Last(), out Row);
            return Row;

        }
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSources dataSources = null;
            UserDataSources userDataSources = null;
            UserDataSource dataSource = null;
            try
            {
                dataSources = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSources.UserDataSources;
                try
                {
                    dataSource = userDataSources.Item("ChildFrmID");
                    var formUID1 = dataSource.Value.Trim();
                    // A blank child ID means nothing is selected.
                    if (string.IsNullOrWhiteSpace(formUID1))
                        return;
                    var IdForm1 = Core.Connection.ConnectionHolder.Application.Forms.Item(formUID1);
                    IdForm1.Select();
                }
                catch
                {
                    return;
                }
            }
            finally
            {
                // Runs on every exit, including both early returns. Any wrapper that was never
                // assigned is passed as null.
                Memory.ReleaseComObject(dataSources, userDataSources, dataSource);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
