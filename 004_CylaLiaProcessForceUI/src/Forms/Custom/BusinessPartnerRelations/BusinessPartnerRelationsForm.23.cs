/*
 * Supports the business partner relations form and the context menu entry that opens it from other
 * forms. Menu IDs encode the form type, matrix and row as "|"-separated segments, and
 * GetRowNumberMenuEvent reads the row back from the last segment. Because of this, adding and
 * removing an entry must use the same arguments. Parent and child forms are linked through user
 * data sources: the child stores "ParentUID", and the parent's "ChildFrmID" lets
 * OnParentFormActivate bring the child to the front.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;

using SAPbouiCOM;

using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm(@"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.StandardHours, RequiredLicenceType.Administrator)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {

        }

        // Unlike the finally-based pattern in the other forms, this method ends with the form
        // hidden and frozen.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Makes the "iprBPRel" grid show combo box descriptions.
                CylaLia.Core.UI.Tools.UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);

                form.Visible = false;

                form.Freeze(true);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public static string GetParentFormId(Form form)
        {
            // Reads the parent form UID stored in the child's "ParentUID" user data source,
            // trimmed of padding.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(
            string formTypeEx,
            string matrix,
            ContextMenuManagerCreation creationManager,
            int? row = null)
        {
            try
            {
                // Joins formTypeEx and matrix with "|" so the final ID carries form type, matrix
                // and row.
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Adds a string-type submenu whose caption resource key is
        // "DORBEFEN_BusinessPartnerRelations". Errors are registered and displayed, not rethrown.
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // Menu ID is "DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}"; with a null row it
                // ends in "|". Example: form "134", matrix "38", row 3 gives
                // "DORBEFEN_BusinessPartnerRel|134|38|3".
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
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
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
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
                // The ID is rebuilt exactly as InitContextMenu builds it, so only the matching
                // entry is removed; the Exists check skips RemoveEx when no entry exists.
                string menuId = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";

                if (menuItem.SubMenus.Exists(menuId))
                {
                    menuItem.SubMenus.RemoveEx(menuId);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        // Parses the row from the last "|" segment. "DORBEFEN_BusinessPartnerRel|134|38|3" gives
        // 3. An ID built with a null row ends in "|", its last segment is empty, and the result is
        // 0.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] s = menuEvent.MenuUID.Split('|');
            int rowNum = 0;

            int.TryParse(s.Last(), out rowNum);

            return rowNum;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource dataSource = null;
            UserDataSources dataSources = null;
            SAPbouiCOM.UserDataSource uds = null;

            try
            {
                dataSource = itemEvent.CurrentForm.DataSources;
                dataSources = dataSource.UserDataSources;

                try
                {
                    // Any failure while reading "ChildFrmID" or selecting the child form, such as
                    // a child that is already closed, is caught and ends the method quietly. An
                    // empty ID returns without selecting anything.
                    uds = dataSources.Item("ChildFrmID");
                    var childFormId = uds.Value.Trim();

                    if (string.IsNullOrWhiteSpace(childFormId))
                    {
                        return;
                    }

                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(childFormId).Select();
                }
                catch
                {
                    return;
                }
            }
            finally
            {
                // Runs on every exit, including the early returns; uds stays null if reading
                // "ChildFrmID" threw first.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource, dataSources, uds);
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
    }
}
