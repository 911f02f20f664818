/*
 * Initializes a licence-gated business partner relations form, and supplies static helpers that
 * other forms use to link to it. The context menu helpers build entry UIDs as
 * "DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", and the dispose overloads rebuild the same
 * string to find the entry. Init and Dispose must therefore get the same form type, matrix and
 * row. GetRowNumberMenuEvent reads the row back from a clicked entry's UID. OnParentFormActivate
 * moves focus from a parent form to the child form whose UID is stored in the parent's
 * "ChildFrmID" user data source.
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
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{

    [LoadForm(
        FormXml: @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml",
        FormTypesStr: new[] { "DORBEFEN_BusinessPartnerRel" },
        RequiredLicense: RequiredLicenceType.BusinessPartnerRelations
    )]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Any failure here is shown on the status bar and registered, then swallowed.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        #region Static Types

        #region Custom_Methods

        public static string GetParentFormId(Form form)
        {
            // The stored value is trimmed before it is returned, so padding in the user data
            // source never reaches callers.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager,
            int? row = null)
        {
            try
            {
                // The matrix overload joins the form type and matrix with '|' and delegates. For
                // example, form type "F", matrix "m" and row 2 give the UID
                // "DORBEFEN_BusinessPartnerRel|F|m|2".
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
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
                // Menu UID format is "DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}". With row 3 it
                // ends in "|3". With a null row it ends in "|", an empty last segment.
                // GetRowNumberMenuEvent parses that last segment.
                menuItem.AddNewMenu(
                    $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}",
                    "DORBEFEN_BusinessPartnerRelations",
                    ContextMenuManagerCreation.MenuType.STRING);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem,
            int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem,
            int? row = null)
        {
            try
            {
                var menuId = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // The Exists check makes removal do nothing when the entry was never added or was
                // already removed.
                if (menuItem.SubMenus.Exists(menuId))
                {
                    menuItem.SubMenus.RemoveEx(menuId);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            var menuUid = menuEvent.MenuUID.Split('|');
            var v = 0;
            // Only the last segment is parsed, so extra '|' separators in the form type or matrix
            // don't matter. When parsing fails, as with the empty segment left by a null row,
            // TryParse leaves v at 0. That result can't be told apart from a real row 0.
            int.TryParse(menuUid.Last(), out v);
            return v;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource dtDataSource = null;
            UserDataSources dtUserDataSources = null;
            UserDataSource dtUserDataSource = null;
            try
            {
                dtDataSource = itemEvent.CurrentForm.DataSources;
                dtUserDataSources = dtDataSource.UserDataSources;
                try
                {
                    dtUserDataSource = dtUserDataSources.Item("ChildFrmID");
                    var childFrmId = dtUserDataSource.Value.Trim();
                    if (string.IsNullOrWhiteSpace(childFrmId))
                    {
                        return;
                    }
                    // Any failure while reading the data source or selecting the form, such as a
                    // child UID that no longer names an open form, lands in the inner catch and is
                    // ignored.
                    ConnectionHolder.Application.Forms.Item(childFrmId).Select();
                }
                catch
                {
                    return;
                }
            }
            finally
            {
                // This runs on every exit, including both early returns, so each COM wrapper
                // fetched above is handed to Memory.ReleaseComObject.
                Memory.ReleaseComObject(dtDataSource, dtUserDataSources, dtUserDataSource);
            }
        }

        #endregion

        internal class ChooseFromLists
        {
        }

        #endregion
    }
}
