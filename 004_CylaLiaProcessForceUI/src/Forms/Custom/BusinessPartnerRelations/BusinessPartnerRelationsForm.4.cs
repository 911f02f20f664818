/*
 * Sets up the business partner relations form and manages its context menu entry on other forms.
 * The form initializer shows combo descriptions in the form's grid and leaves the form hidden and
 * frozen. Static helpers add or remove a submenu whose id joins a fixed prefix, the form type, an
 * optional matrix id and an optional row. A helper reads that row back from a menu event. When a
 * parent form is activated, the child form id stored on it is used to select the child form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Extensions;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Form.Controls.Adapters;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.DAO.Queries.Custom;
using CylaLia.ProcessForce.Forms.ItemPropertyForm;
using CylaLia.ProcessForce.ItemProperty.Queries;
using CylaLia.ProcessForce.Models;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.Core.Messages;
using CylaLia.Core.UI;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.Manufacturing, RequiredLicenceType.All)]
    [Log]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl)
         : base(appl)
        {
        }
        public override void InitializeForm(Form form)
        {
            // Errors are shown in the status bar and registered instead of thrown, so a failed
            // setup does not stop the form from loading.
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                // The form stays invisible and frozen when this method returns, and nothing in
                // this method shows it or unfreezes it.
                form.Freeze(true);
            }
            catch (Exception exc)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", exc.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }

        public static string GetParentFormId(Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        // Folds the matrix id into the form type segment, so the submenu id becomes
        // "DORBEFEN_BusinessPartnerRel|formType|matrix|row". Removal must go through the matching
        // DisposeContextMenu overload with the same arguments, or the key will not match.
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu($"{formTypeEx}|{matrix}", creationManager, row);
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // For example, formTypeEx "139" with row 3 gives
                // "DORBEFEN_BusinessPartnerRel|139|3". A null row gives
                // "DORBEFEN_BusinessPartnerRel|139|", which ends in an empty part.
                menuItem.AddNewMenu($"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}", "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu($"{formTypeEx}|{matrix}", menuItem, row);
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                // This key must be built exactly as in InitContextMenu, or the existence check
                // below will not find the entry.
                string key = $"DORBEFEN_BusinessPartnerRel|{formTypeEx}|{row}";
                // Checking for the entry first means removing a submenu that was never added does
                // nothing.
                if (menuItem.SubMenus.Exists(key))
                {
                    menuItem.SubMenus.RemoveEx(key);
                }
            }
            catch (Exception exc)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
        }
        public static int GetRowNumberMenuEvent(CylaLia.Core.UI.Events.PMenuEvent menuEvent)
        {
            // The menu id is built as "DORBEFEN_BusinessPartnerRel|formType|row", so the row number
            // is always the last '|' part, even when a matrix id adds another part.
            var menuUIDParts = menuEvent.MenuUID.Split('|');
            int rowSelected = 0;
            // When the last part is not a number, for example the empty part left by a null row,
            // TryParse leaves 0. The caller then cannot tell this case apart from an explicit row
            // 0.
            int.TryParse(menuUIDParts.Last(), out rowSelected);
            return rowSelected;
        }

        public static void OnParentFormActivate(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            DataSource ds = null;
            UserDataSources udts = null;
            UserDataSource udt = null;
            try
            {
                ds = itemEvent.CurrentForm.DataSources;
                udts = ds.UserDataSources;
                // This inner catch discards any failure, such as a missing "ChildFrmID" source or
                // a child form that is no longer open, so activating the parent raises nothing.
                try
                {
                    udt = udts.Item("ChildFrmID");
                    string childFormUID = udt.Value.Trim();
                    if (string.IsNullOrWhiteSpace(childFormUID)) return;
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(childFormUID).Select();
                }
                catch
                {
                }
            }
            finally
            {
                // Runs on every exit, including the early return for an empty child id, so these
                // COM wrappers are always released.
                Memory.ReleaseComObject(ds, udts, udt);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
