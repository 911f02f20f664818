/*
 * Sets up an SAP Business One form that is loaded from XML by the LoadForm attribute and built
 * around the "iprBPRel" grid. Static helpers add and remove a context menu entry whose UID packs
 * "DORBEFEN_BusinessPartnerRel|formTypeEx[|matrix]|row", and GetRowNumberMenuEvent later reads the
 * row back from the last segment. A form's parent UID is read from the "ParentUID" user data
 * source, and a parent form's "ChildFrmID" source lets activating the parent bring its child
 * forward.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [LoadForm(formUID: "DORBEFEN_BPRel", formSource: @"UI\Forms\Custom\BusinessPartnerRelations\DORBEFEN_BusinessPartnersRelationForm.xml", menuUIDs: new[] {"DORBEFEN_BusinessPartnerRel"})]
    public class BusinessPartnerRelationsForm : AbstractFormInitializer
    {
        internal class ChooseFromLists
        {
        }

        public BusinessPartnerRelationsForm(Application appl) : base(appl)
        {
        }

        // Makes the grid's combo box columns show descriptions, then hides and freezes the form;
        // this method never shows or unfreezes it again. On failure the message goes to the status
        // bar and the error is registered, leaving the form in whatever state it reached.
        public override void InitializeForm(Form form)
        {
            try
            {
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);
                form.Visible = false;

                form.Freeze(true);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, showMessageToUser: true, exception: e);
            }
        }

        public static string GetParentFormId(Form form)
        {
            return form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
        }

        // Joins formTypeEx and matrix with "|" and delegates, so formTypeEx "FT", matrix "mtx" and
        // row 3 give the UID "DORBEFEN_BusinessPartnerRel|FT|mtx|3".
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                InitContextMenu(formTypeEx + "|" + matrix, creationManager, row);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, showMessageToUser: true, exception: e);
            }
        }

        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // The row is formatted last so GetRowNumberMenuEvent can parse it from the UID; a
                // null row leaves an empty segment after the trailing "|".
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations",
                    ContextMenuManagerCreation.MenuType.Default);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, showMessageToUser: true, exception: e);
            }
        }

        // Mirrors the matrix overload of InitContextMenu and must get the same formTypeEx, matrix
        // and row to find the entry that was added.
        public static void DisposeContextMenu(string formTypeEx, string matrix, MenuItem menuItem, int? row = null)
        {
            try
            {
                DisposeContextMenu(formTypeEx + "|" + matrix, menuItem, row);
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, showMessageToUser: true, exception: e);
            }
        }

        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                // Must build the same "DORBEFEN_BusinessPartnerRel|formTypeEx|row" key as
                // InitContextMenu, or the entry is never found; a null row formats as an empty
                // last segment.
                string key = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // The existence check makes removal a no-op when the entry was never added or is
                // already gone.
                if (menuItem.SubMenus.Exists(key))
                {
                    menuItem.SubMenus.RemoveEx(key);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, showMessageToUser: true, exception: e);
            }
        }

        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            var buffor = menuEvent.MenuUID.Split('|');
            var result = 0;
            // The TryParse result is ignored, so when the last segment is empty (null row) or not
            // a number the method returns 0, the same as for row 0.
            int.TryParse(buffor.Last(), out result);
            return result;
        }

        // For a parent form being activated: if its "ChildFrmID" source holds a UID, that child
        // form is selected and comes to the front.
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSources dataSources = null;
            UserDataSources userDataSources = null;
            UserDataSource ds = null;

            try
            {
                dataSources = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSources.UserDataSources;

                // Any failure looking up the source or the child form, such as a child that has
                // been closed, is swallowed so the parent's activation goes on.
                try
                {
                    ds = userDataSources.Item("ChildFrmID");
                    var frmID = ds.Value.Trim();

                    if (string.IsNullOrWhiteSpace(frmID)) return;
                    ConnectionHolder.Application.Forms.Item(frmID).Select();
                }
                catch
                {
                }
            }
            finally
            {
                // Releases the COM objects obtained above, also after the early return or a
                // swallowed error.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources, userDataSources, ds);
            }
        }
    }
}
