using CylaLia.Core.UI.Attributes;
using System;
using System.Linq;
using SAPbobsCOM;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    /// <summary>
    /// The form loads only when one of the listed licence types is present.
    /// </summary>
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] {
        "DORBEFEN_BusinessPartnerRel"}, RequiredLicenceType.PFProductionOrderAdvanced, RequiredLicenceType.DevelopmentPack)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {

        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl) { }

        [Log]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Combo columns in the grid show descriptions instead of raw values.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // The form is kept hidden and frozen while it is being set up; it is not made
                // visible here.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #region Base Document Methods

        [Log]
        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            // Trimmed because user data source values can carry padding.
            return form.DataSources.UserDataSources.Item("ParentUID")
                .Value.Trim();
        }

        #endregion "Base Document Methods"

        #region Choose from Lists
        internal class ChooseFromLists
        { }
        #endregion "Choose from Lists"

        #region Context Menu
        /// <summary>
        /// Should be called in BeforeContextMenu event of form which has business partners relation menu and matrix
        /// </summary>
        /// <param name="row">row number of event</param>
        /// <param name="creationManager">createion manager of menu event</param>
        [Log]
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // The matrix UID is joined to the type with "|", so the uid gains one more part
                // and the row still stays last.
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Should be called in BeforeContextMenu event of form. Matrix UID should be set only for forms non-documents, which have item and matrix.
        /// </summary>
        /// <param name="formTypeEx">typeEx (for documents is form.TypeEx, for non-documents is 0)</param>
        /// <param name="menuItem">creation manager of menu event</param>
        /// <param name="row">row number (if matrix is set, row number)</param>
        [Log]
        public static void InitContextMenu(string formTypeEx, CylaLia.Core.UI.Menu.ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The row is put into the uid so GetRowNumberMenuEvent can read it back later; a
                // null row leaves the uid ending in "|".
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", CylaLia.Core.UI.Menu.ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Should be called in MenuEvent of form which has BusinessPartnersRelationsForm menu. Matrix UID should be set only for forms non-documents, which have item and matrix.
        /// </summary>
        /// <param name="formTypeEx">typeEx (for documents is form.TypeEx, for non-documents is 0)</param>
        /// <param name="matrix">matrix UID</param>
        /// <param name="menuItem">menu item</param>
        /// <param name="row">row number (if matrix is set, row number)</param>
        [Log]
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                // The id is built the same way as in InitContextMenu so both overloads produce and
                // remove the same uid.
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Should be called in MenuEvent of form which has BusinessPartnersRelationsForm menu
        /// </summary>
        /// <param name="formTypeEx">typeEx (for documents is form.TypeEx, for non-documents is 0)</param>
        /// <param name="menuItem">menu item</param>
        /// <param name="row">row number</param>
        [Log]
        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                // This id must match the one built in InitContextMenu character for character,
                // including the row, or the entry is never found and stays in the menu.
                string uid = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // Checked first because RemoveEx on an id that was never added would fail; this
                // keeps repeated MenuEvent calls harmless.
                if (menuItem.SubMenus.Exists(uid))
                    menuItem.SubMenus.RemoveEx(uid);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
        }

        [Log]
        public static int GetRowNumberMenuEvent(CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            // The menu id ends with the row, e.g. "DORBEFEN_BusinessPartnerRel|139|38|5" gives 5; a
            // null row leaves an empty last part, so the result is 0.
            var splited = menuEvent.MenuUID.Split('|');
            var result = 0;
            // A trailing part that is not a number yields 0 instead of throwing, so callers cannot
            // tell "no row" from row 0.
            int.TryParse(splited.Last(), out result);
            return result;
        }

        #endregion "Context Menu"

        #region Events

        [Log]
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            SAPbouiCOM.DataSource source = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            SAPbouiCOM.UserDataSource userDataSource = null;

            try
            {
                source = itemEvent.CurrentForm.DataSources;
                userDataSources = source.UserDataSources;
                // Any failure, such as a parent without a ChildFrmID data source or a child form
                // already closed, ends the handler quietly so the parent form still activates.
                try
                {
                    userDataSource = userDataSources.Item("ChildFrmID");
                    var childUID = userDataSource.Value.Trim();
                    // An empty id means no child form is open, so nothing is brought forward.
                    if (string.IsNullOrWhiteSpace(childUID))
                        return;
                    ConnectionHolder.Application.Forms.Item(childUID).Select();
                    return;
                }
                catch
                {
                    return;
                }
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the COM references
                // taken above are released; ones never assigned stay null.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { source, userDataSources, userDataSource });
            }
        }

        #endregion "Events"
    }
}
