/*
 * Handles user-interface events for forms of type DORBEFEN_Resource: combo selections, form status
 * changes from menus, clicks on the account combo, and tab switches. The combo handlers use the
 * same round trip. They take the current form, freeze it, create an empty resource document
 * through UdoFactoryClass, load the form's values into it, clear one field, call that object's
 * SQL-variable setter, write the object back to the form, and then unfreeze. Most handlers release
 * the COM form object in a finally block so the reference is freed even when the work throws.
 */
using System;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.UI.Events.Custom.Resource;
using CylaLia.Core;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.DI.Collections;
using CylaLia.ProcessForce.API.Documents.Resource;
using CylaLia.ProcessForce.API.Documents.Calendar;
using CylaLia.ProcessForce.API.Security.Master;
using CylaLia.ProcessForce.Models;
using static CylaLia.Core.UI.Events.PItemEvent;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Settings.Master;

namespace CylaLia.ProcessForce.UI.Events.Custom.Resource
{
    [EnableEvent("DORBEFEN_Resource")]
    partial class ResourceEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Each of the three item checks below takes its own reference to the current form and
        /// releases it in its own finally block, so the shared variable f never carries a released
        /// object into the next branch.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {

            Form f = null;
            try
            {
                if (itemEvent.ItemUID == "RscTpCbx")
                {
                    f = itemEvent.CurrentForm;
                    try
                    {
                        // Errors from refreshing the subcontracting controls are shown to the user
                        // and registered instead of being thrown, so a failed refresh does not
                        // abort the selection.
                        SetSubcontractingControls(itemEvent.CurrentForm, true, true);
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        Memory.ReleaseComObject(f);
                    }

                }

                // Reacts only when the Table column of the planning matrix actually changed, so
                // reselecting the same value does no work.
                if (itemEvent.ItemUID == "DORBEFEN_RSC3" && itemEvent.ColUID == "Table" && itemEvent.ItemChanged)
                {
                    f = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while values are read and written
                        // back, and the finally block unfreezes it even if loading fails.
                        f.Freeze(true);
                        API.Documents.Resource.IResource r = UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as API.Documents.Resource.IResource;
                        (r as UIUDOBean).LoadFromForm(f);

                        (r.PlanningInformation as IUDOChildBean).SetCurrentLine(itemEvent.Row - 1);
                        r.PlanningInformation.U_Field = "";
                        r.PlanningInformation.SetSqlVariable();

                        (r as UIUDOBean).LoadToForm(f);
                    }
                    finally
                    {
                        f.Freeze(false);
                        Memory.ReleaseComObject(f);
                    }
                }

                // Does the same round trip for the header warning table combo: U_WarningField is
                // cleared, and then SetWarningSqlVariable is called on the resource itself.
                if (itemEvent.ItemUID == "WrnTabCmb" && itemEvent.ItemChanged)
                {
                    f = itemEvent.CurrentForm;
                    try
                    {
                        f.Freeze(true);
                        API.Documents.Resource.IResource r = UdoFactoryClass.CreateDocument("", ObjectTypes.ptResource) as API.Documents.Resource.IResource;
                        (r as UIUDOBean).LoadFromForm(f);

                        r.U_WarningField = "";
                        r.SetWarningSqlVariable();

                        (r as UIUDOBean).LoadToForm(f);
                    }
                    finally
                    {
                        f.Freeze(false);
                        Memory.ReleaseComObject(f);
                    }
                }
            }
            catch(Exception)
            {
                // Rethrows the exception unchanged with `throw;`, which keeps the original stack
                // trace for the caller.
                throw;
            }

        }

        /// <summary>
        /// The form status change is handled only for menu UIDs "1281" and "1282". For "1281" the
        /// group name, the resource time boxes, and the property and attachment matrices are
        /// disabled.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            Form f = menuEvent.CurrentForm;
            if (menuEvent.MenuUID == "1281")
            {
                f.Items.Item("grpNamBox").Enabled = false;
                f.Items.Item("rscQuTBox").Enabled = false;
                f.Items.Item("rscSeTBox").Enabled = false;
                f.Items.Item("rscRuTBox").Enabled = false;
                f.Items.Item("rscStTBox").Enabled = false;
                f.Items.Item("rscRuRBox").Enabled = false;
                f.Items.Item("rscPrpMtx").Enabled = false;
                f.Items.Item("rscAttMtx").Enabled = false;
            }
            if (menuEvent.MenuUID == "1282")
            {
                // For "1282" the cycle checkbox is cleared and the cycle capacity box is disabled.
                // Errors are swallowed, so a missing item, or one that is not a CheckBox, leaves
                // the rest of the menu handling unaffected.
                try
                {
                    (f.Items.Item("hasCyc").Specific as CheckBox).Checked = false;
                    f.Items.Item("cyccap").Enabled = false;
                }
                catch (Exception) { }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_Resource reach the handlers in this class.
            bool retVal = itemEvent.FormTypeEx == "DORBEFEN_Resource";
            return retVal;
        }

        /// <summary>
        /// Before a click on the account combo takes effect, its values are cleared and reloaded
        /// from GetResourceAccounts so the dropdown shows current data. Any failure is ignored and
        /// the click goes ahead.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            if(itemEvent.ItemUID == "RscAcctBox")
            {
                try
                {
                    ComboBox comboBox = form.Items.Item("RscAcctBox").Specific as ComboBox;
                    ClearComboBox(comboBox);                
                    GetResourceAccounts(form, comboBox);
                }
                catch
                {

                }
            }
            Memory.ReleaseComObject(form);
        }
        /// <summary>
        /// Maps each tab item to a pane level and to the matrix that the form settings apply to.
        /// For example, rscInfTab shows pane 6 with settings bound to DORBEFEN_RSC3.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                if (itemEvent.ItemUID == "rscPrpTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "rscPrpMtx";
                    form.PaneLevel = 1;
                    form.Freeze(false);
                }
                // This check starts a new if chain rather than continuing the one for rscPrpTab.
                // Because the tab UIDs differ, at most one branch runs per event.
                if (itemEvent.ItemUID == "rscLToTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "rscLToMtx";
                    form.PaneLevel = 5;
                    form.Freeze(false);
                }
                else  if (itemEvent.ItemUID == "rscInfTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "DORBEFEN_RSC3";
                    form.PaneLevel = 6;
                    form.Freeze(false);
                }
                else  if (itemEvent.ItemUID == "rscAttTab")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = true;
                    form.Settings.MatrixUID = "rscAttMtx";
                    form.PaneLevel = 2;
                    form.Freeze(false);
                }
                else  if (itemEvent.ItemUID == "rscAccTab")
                {
                    form.Freeze(true);
                    // The accounting and dashboard panes have no matrix, so form settings are
                    // disabled for them instead of being pointed at a matrix.
                    form.Settings.Enabled = false;
                    form.PaneLevel = 3;
                    form.Freeze(false);
                }
                else  if (itemEvent.ItemUID == "tabDash")
                {
                    form.Freeze(true);
                    form.Settings.Enabled = false;
                    form.PaneLevel = 21;
                    form.Freeze(false);
                }
            }
            catch (Exception _e)
            {
                // Failures are reported on the status bar instead of being thrown, and the finally
                // block below still releases the form.
                application.StatusBar.SetText(_e.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }
    }
}
