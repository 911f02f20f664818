/*
 * Backs a business partner relations form whose layout, form type and two required licence types
 * are given in its LoadForm attribute. Besides preparing the form's grid when it opens, it offers
 * static helpers that other forms call to add and remove a relations entry in a context menu, to
 * read a row number back from the clicked menu ID, and to bring a child form to the front when its
 * parent is activated. The add, remove and parse helpers all share one pipe-separated menu ID
 * layout. Parent and child forms find each other through the user data sources "ParentUID" and
 * "ChildFrmID".
 */
using ChooseFromListCollection = CylaLia.ProcessForce.UI.ChooseFromListCollections.ChooseFromListCollection;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Interfaces;
using SAPbouiCOM;
using System;
using System.Linq;
using CylaLia.ProcessForce.Database;
using CylaLia.Core;
using CylaLia.Core.Classes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Attributes.Controls;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.Interfaces;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Matrix.Binding.Attributes;
using CylaLia.Core.UI.Matrix.Data;
using CylaLia.Core.UI.Matrix.Models;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.DataMigratorWebAPI;
using CylaLia.ProcessForce.UI.Forms.Docking;
using SapB1 = CylaLia.Core.UI.Tools.SapB1;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.PPlusBPAgreement, RequiredLicenceType.PPlusRelations)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // Makes the "iprBPRel" grid show combo box descriptions. If this throws, the hide
                // and freeze steps below are skipped.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error goes to the status bar and is registered as handled, so initialization
                // never passes an exception to its caller.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, handled: true, exception: ex);
            }
        }

        public static string GetParentFormId(Form form)
        {
            UserDataSource uDS = form.DataSources.UserDataSources.Item("ParentUID");
            // Trim strips surrounding whitespace from the stored value before callers use it as a
            // form ID.
            return uDS.Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // The matrix UID is joined onto the form type, so menus for different matrices on
                // the same form type get distinct IDs.
                InitContextMenu(String.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        // A null row is formatted as an empty string, so the ID ends with a trailing pipe, e.g.
        // "DORBEFEN_BusinessPartnerRel|X|".
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The menu ID is "DORBEFEN_BusinessPartnerRel|formTypeEx|row", e.g.
                // "DORBEFEN_BusinessPartnerRel|DORBEFEN_BusinessPartnerAgreement|mtwVolMod|0".
                // GetRowNumberMenuEvent and DisposeContextMenu rely on this exact layout.
                menuItem.AddNewMenu(String.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.String);

            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                // Builds the combined key the same way as the matching InitContextMenu overload,
                // so it removes exactly the menu that was added.
                DisposeContextMenu(String.Format("{0}|{1}", formTypeEx, matrix), menuItem, row);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                string itemName = String.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // The existence check lets callers dispose a menu that was never added or was
                // already removed without raising an error.
                if (menuItem.SubMenus.Exists(itemName))
                    menuItem.SubMenus.RemoveEx(itemName);

            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        //DORBEFEN_BusinessPartnerRel|DORBEFEN_BusinessPartnerAgreement|mtwVolMod|0
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] menuIDs = menuEvent.MenuUID.Split('|');
            int rowNum = 0;
            // If the last segment is not a number, for example when the menu was built with a null
            // row, TryParse leaves rowNum at 0. Row 0 and no row therefore give the same result.
            int.TryParse(menuIDs.Last(), out rowNum);
            return rowNum;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            // These are declared outside the try block so the finally block can release whichever
            // of them were obtained.
            DataSource dts = null;
            UserDataSources uds = null;
            UserDataSource item = null;
            try
            {
                dts = itemEvent.CurrentForm.DataSources;
                uds = dts.UserDataSources;

                try
                {
                    item = uds.Item("ChildFrmID");
                    String formId = item.Value.Trim();
                    // An empty ID means the parent has no linked child form, so there is nothing
                    // to select.
                    if (string.IsNullOrWhiteSpace(formId))
                        return;
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(formId).Select();
                }
                catch
                {
                }
            }
            finally
            {
                // item is still null if the lookup failed before it was assigned.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dts, uds, item);
            }
        }
    }
}
