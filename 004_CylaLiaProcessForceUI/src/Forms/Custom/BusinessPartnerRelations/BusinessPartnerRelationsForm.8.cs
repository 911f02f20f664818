/*
 * Wires a business partner relations form into the SAPbouiCOM UI: it prepares the form when
 * loaded, adds and removes a context-menu entry on other forms, and routes focus between a parent
 * form and its child. Menu entries are keyed by a pipe-separated UID,
 * "DORBEFEN_BusinessPartnerRel|formType|matrix|row". Both InitContextMenu and DisposeContextMenu
 * build that UID the same way, and GetRowNumberMenuEvent reads the row back from its last segment.
 * The parent/child link is held as form UIDs in the user data sources "ParentUID" and
 * "ChildFrmID".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Linq;
using Framework = CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Messages;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.Wizard;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations
{
    [Framework.LoadForm("DORBEFEN_BPRel", "UI\\Forms\\Custom\\BusinessPartnerRelations\\DORBEFEN_BusinessPartnersRelationForm.xml", new string[] { "DORBEFEN_BusinessPartnerRel" }, RequiredLicenceType.ptenProductionScheduling, RequiredLicenceType.psenBasic)]
    public class BusinessPartnerRelationsForm
        : AbstractFormInitializer
    {
        public BusinessPartnerRelationsForm(Application appl)
            : base(appl)
        {
        }

        [Log]
        public override void InitializeForm(Form form)
        {
            try
            {
                // Makes the grid in item "iprBPRel" show combo-box descriptions instead of raw
                // values.
                UITools.ShowComboBoxDescriptionForGrid(form.Items.Item("iprBPRel").Specific);

                // The form is left hidden and frozen when this method returns, so whoever opens it
                // must show and unfreeze it.
                form.Visible = false;
                form.Freeze(true);
            }
            catch (Exception ex)
            {
                // The error is shown and registered but not rethrown, so form loading carries on.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public static string GetParentFormId(SAPbouiCOM.Form form)
        {
            string parentFormUID = "";
            // The value is trimmed, and an empty string means no parent UID was stored.
            parentFormUID = form.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            return parentFormUID;
        }

        [Log]
        public static void InitContextMenu(string formTypeEx, string matrix, ContextMenuManagerCreation creationManager, int? row = null)
        {
            try
            {
                // Joins form type and matrix into one key and delegates. For example, "139", "38"
                // and row 3 end up as "DORBEFEN_BusinessPartnerRel|139|38|3".
                InitContextMenu(string.Format("{0}|{1}", formTypeEx, matrix), creationManager, row);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        [Log]
        public static void InitContextMenu(string formTypeEx, ContextMenuManagerCreation menuItem, int? row = null)
        {
            try
            {
                // A null row formats as an empty string, which leaves a trailing "|" with nothing
                // after it.
                menuItem.AddNewMenu(string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row), "DORBEFEN_BusinessPartnerRelations");
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        [Log]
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

        [Log]
        public static void DisposeContextMenu(string formTypeEx, MenuItem menuItem, int? row = null)
        {
            try
            {
                // Builds exactly the UID that InitContextMenu created, so the matching entry is
                // the one removed.
                string menuUID = string.Format("{0}|{1}|{2}", "DORBEFEN_BusinessPartnerRel", formTypeEx, row);
                // Checking Exists first means RemoveEx is only called on an entry that is present.
                if (menuItem.SubMenus.Exists(menuUID))
                {
                    menuItem.SubMenus.RemoveEx(menuUID);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
        }

        [Log]
        public static int GetRowNumberMenuEvent(PMenuEvent menuEvent)
        {
            string[] splitedUID = menuEvent.MenuUID.Split('|');
            int rowNumber = 0;
            // If parsing fails, for example on the empty last segment left by a null row, the
            // result is 0, which callers cannot tell apart from a real row 0.
            Int32.TryParse(splitedUID.Last(), out rowNumber);
            return rowNumber;
        }

        [Log]
        public static void OnParentFormActivate(PItemEvent itemEvent)
        {
            DataSource dataSources = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            SAPbouiCOM.UserDataSource userDataSource = null;
            try
            {
                dataSources = itemEvent.CurrentForm.DataSources;
                userDataSources = dataSources.UserDataSources;

                try
                {
                    // Holds the UID of the child form opened from this parent.
                    userDataSource = userDataSources.Item("ChildFrmID");
                    string formUID = userDataSource.Value.Trim();

                    if (String.IsNullOrWhiteSpace(formUID))
                        return;

                    // Brings the child form to the front whenever its parent is activated.
                    ConnectionHolder.Application.Forms.Item(formUID).Select();
                }
                catch { }
            }
            finally
            {
                // Runs on the early return too, so the COM wrappers are released on every path.
                Memory.ReleaseComObject(dataSources, userDataSources, userDataSource);
            }
        }

        internal class ChooseFromLists
        {
        }
    }
}
