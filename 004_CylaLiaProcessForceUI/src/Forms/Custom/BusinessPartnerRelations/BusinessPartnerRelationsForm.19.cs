/*
 * Sets up a business partner relations form loaded from an XML definition, and offers static
 * helpers that add, remove and read context menu entries tied to that form. Menu ids take the
 * shape "DORBEFEN_BusinessPartnerRel|formTypeEx|row", and the matrix overloads fold the matrix
 * name into formTypeEx. Adding and removing therefore build the same id from the same arguments,
 * and GetRowNumberMenuEvent reads the row back from it. Parent and child forms are linked through
 * user data sources: "ParentUID" holds a parent uid and "ChildFrmID" names the child to bring
 * forward when the parent activates.
 */
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm("DORBEFEN_BPRel", @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Station)]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(SAPbouiCOM.Application appl) : base(appl)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                // The form is hidden and frozen once the grid is prepared; any exception here is
                // shown on the status bar and registered rather than rethrown.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            // Trim strips padding from the stored value so it can be used directly as a form uid.
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // For example, formTypeEx "139", matrix "38" and row 3 give the id
                // "DORBEFEN_BusinessPartnerRel|139|38|3".
                InitContextMenu(formTypeEx + "|" + matrix, creationManager, row);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // A null row formats as an empty string, so the id ends with a trailing '|'.
                string uid = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                menuItem.AddNewMenu(uid, "DORBEFEN_BusinessPartnerRelations", ContextMenuManagerCreation.MenuType.lt_STRING);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, string matrix, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                // The arguments must match those passed to InitContextMenu, or the rebuilt id will
                // not find the entry.
                DisposeContextMenu(formTypeEx + "|" + matrix, menuItem, row);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, SAPbouiCOM.MenuItem menuItem, int? row = null)
        {
            try
            {
                string uid = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // Checking Exists first means removing an entry that was never added does nothing.
                if (menuItem.SubMenus.Exists(uid))
                    menuItem.SubMenus.RemoveEx(uid);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        // The menu id has the form "DORBEFEN_BusinessPartnerRel|formTypeEx|row", so the row is the
        // last '|' segment. An id built with a null row ends in an empty segment, which fails to
        // parse and yields 0; any non-numeric tail also yields 0.
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] uidToValue = menuEvent.MenuUID.Split('|');
            int row = 0;
            int.TryParse(uidToValue.Last(), out row);
            return row;
        }

        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            SAPbouiCOM.DataSources collection = null;
            SAPbouiCOM.UserDataSources collectionUserDataSources = null;
            SAPbouiCOM.UserDataSource dataSource = null;

            try
            {
                collection = itemEvent.CurrentForm.DataSources;
                collectionUserDataSources = collection.UserDataSources;
                // Any failure while reading the data source or selecting the child is swallowed,
                // for example when the stored child form is no longer open.
                try
                {
                    dataSource = collectionUserDataSources.Item("ChildFrmID");
                    string sFormID = dataSource.Value.Trim();
                    // An empty value means no child form is linked, so nothing is selected.
                    if (string.IsNullOrWhiteSpace(sFormID))
                        return;
                    // Selecting the child brings it in front of the parent that just became
                    // active.
                    ConnectionHolder.Application.Forms.Item(sFormID).Select();
                }
                catch
                {
                }
            }
            finally
            {
                // Releasing in finally frees the COM wrappers on every path, including the early
                // return.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[]
                {
                    collection,
                    collectionUserDataSources,
                    dataSource});
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
