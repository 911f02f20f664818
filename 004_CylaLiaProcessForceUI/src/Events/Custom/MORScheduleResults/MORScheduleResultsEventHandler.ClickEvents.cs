/*
 * Handles clicks on the schedule-results form "DORBEFEN_MORSEMRESH". Before any click, it clears
 * the highlight from the rows in grid "9" that were recorded in highLightedRows. After a click on
 * "EnableFilt", it flips the button caption and disables the grid. It then starts OpenFiltering on
 * a background task, which activates menu "4870" and uses the new caption to choose whether to
 * re-enable the grid or link the opened form back. A click on "AddRows" opens form
 * "DORBEFEN_ADDMORROWS" and gives it the results form's UniqueID under "parentForm".
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Themes;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Controls.UITables;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents.ManufacturingRelations;
    using CylaLia.ProcessForce.API.Enumerators;
    using CylaLia.ProcessForce.UI.Utils;
    using CylaLia.ProcessForce.UI.Utils.ExtensionMethods;
    using SAPbouiCOM;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using CylaLia.Core.DI.Database;

    internal partial class MORScheduleResultsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Row indexes in grid "9" whose back color was set; the next click resets each of them,
        /// then empties the list.
        /// </summary>
        private List<int> highLightedRows;
        private bool selectAll;

        /// <summary>
        /// A click with no recorded rows returns without touching the grid.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (highLightedRows.Count > 0)
            {
                var grid = itemEvent.CurrentForm.Items.Item("9").Specific as SAPbouiCOM.Grid;
                foreach (var row in highLightedRows)
                {
                    grid.CommonSetting.SetRowBackColor(row, -1);
                }
                // The list is replaced with an empty one, so a row is reset only once and a later
                // click does nothing until rows are recorded again.
                highLightedRows = new List<int>();
            }
            else
            {
                return;
            }
        }
        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("EnableFilt"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var form = itemEvent.CurrentForm;
                    var button = form.Items.Item("EnableFilt");

                    var specific = (button.Specific as Button);

                    // The caption after this flip tells OpenFiltering which way to go. For
                    // example, "Filtering" becomes "Disable filter", and OpenFiltering then
                    // records triggerForm instead of re-enabling the grid.
                    if (specific.Caption == "Filtering")
                    {
                        specific.Caption = "Disable filter";
                    }
                    else
                    {
                        specific.Caption = "Filtering";
                    }

                    // Grid "9" stays disabled until OpenFiltering either re-enables it or gives up
                    // and restores it.
                    form.Items.Item("emptyCfl").Click(BoCellClickType.ct_Regular);
                    form.Items.Item("9").Enabled = false;
                    // The task runs OpenFiltering off this handler, and the finally block
                    // unfreezes the form right after Start. OpenFiltering's first 100 ms sleep
                    // lets that happen before the menu is activated.
                    Task task = new Task(OpenFiltering);
                    task.Start();
                }
                catch (Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }
                finally
                {
                    itemEvent.CurrentForm.Freeze(false);
                }

            }
            if (itemEvent.ItemUID.Equals("AddRows"))
            {
                itemEvent.CurrentForm.Freeze(true);
                try
                {
                    var uniqueId = itemEvent.CurrentForm.UniqueID;
                    // The form opened by LoadForm is read back as the active form, and
                    // "parentForm" on it holds this form's UniqueID so the new form can find its
                    // caller.
                    var form = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_ADDMORROWS").LoadForm();
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "parentForm", uniqueId);
                }
                catch(Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }
                finally 
                { 
                    itemEvent.CurrentForm.Freeze(false); 
                }
            }
        }
        /// <summary>
        /// Makes up to 50 attempts with a 100 ms sleep before each, about 5 seconds in total. Any
        /// exception from the sleep, the menu call or the branch after it counts as a failed
        /// attempt. The form is taken from ActiveForm, so it must still be the results form when
        /// the task starts.
        /// </summary>
        internal static async void OpenFiltering()
        {
            bool inUse = true;
            int timeoutCount = 0;

            var currentForm = ConnectionHolder.Application.Forms.ActiveForm;
            Item mainItem = currentForm.Items.Item("9");
            Item button = currentForm.Items.Item("EnableFilt");

            var specific = (button.Specific as Button);
            while (inUse && timeoutCount < 50)
            {
                try
                {
                    Thread.Sleep(100);
                    ConnectionHolder.Application.ActivateMenuItem("4870");

                    // "Filtering" means the filter was just turned off, so the grid only needs
                    // enabling. Otherwise the form that the menu made active is told which form
                    // triggered it, and the grid stays disabled.
                    if (specific.Caption == "Filtering")
                    {
                        mainItem.Enabled = true;
                    }
                    else
                    {
                        CylaLia.Core.UI.Tools.FormDataHolder.SetResource(ConnectionHolder.Application.Forms.ActiveForm.UniqueID, "triggerForm", currentForm.UniqueID);
                    }
                    inUse = false;
                }
                catch (Exception e)
                {
                   
                }
                finally
                {
                    timeoutCount++;
                }
            }
            // Every attempt threw, so the click's effects are undone: the grid is enabled and the
            // caption is flipped back.
            if (inUse)
            {
                currentForm.Items.Item("emptyCfl").Click(BoCellClickType.ct_Regular);
                mainItem.Enabled = true;
                if (specific.Caption == "Filtering")
                {
                    specific.Caption = "Disable filter";
                }
                else
                {
                    specific.Caption = "Filtering";
                }
            }
        }
        /// <summary>
        /// Only events from the "DORBEFEN_MORSEMRESH" form type are routed to this handler.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            if (itemEvent.FormTypeEx == "DORBEFEN_MORSEMRESH")
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// The list starts empty so that OnClickBefore can check Count on the first click.
        /// </summary>
        public MORScheduleResultsEventHandler()
        {
            selectAll = true;
            highLightedRows = new List<int>();
        }
    }
}
