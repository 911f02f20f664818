/*
 * Handles UI events for the item-costing form type "DORBEFEN_ItmCst": it filters events to that
 * form type, switches the visible pane and settings matrix when a tab is pressed, and runs the
 * cost roll-up when the update button is pressed. A "Load" user data source acts as a counter that
 * cancels matrix-load events while it is positive. Closing a form removes its entry, keyed by form
 * UID, from the shared ItemCostingForm.CostHolder. Two private lookups return an item's warehouse
 * cost and a bill-of-materials code, falling back to 0 or an empty string when there is no input
 * or no result.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Documents.ProductionOrder;
using CylaLia.Core.UI;
using CylaLia.Core.Common;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.Core.DataBinding;
using CylaLia.ProcessForce.NotesFieldResolver;
using CylaLia.ProcessForce.API.DynamicCosting;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.Core.Helpers;
using DlhSoft.ProjectData.GanttChart.Model;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Database;
using NLog.Fluent;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.API.DynamicCosting.Checks;
using CylaLia.Core.Xml;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp.Formulas;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    [Log]
    partial class ItemCostingEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Registers the UIDs of the four matrices, one for each tab pane, in the inherited
        /// validatingControls list.
        /// </summary>
        public ItemCostingEventHandler()
        {
            validatingControls = new List<string>();
            validatingControls.Add("CstDtsMtx");
            validatingControls.Add("CoprodMtx");
            validatingControls.Add("ScrapMtx");
            validatingControls.Add("RldCPrMtx");
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
               // Example: if "Load" holds "2", the next two matrix loads are cancelled and the
               // counter drops to "1", then "0". A non-numeric value throws, and the empty catch
               // lets the load go ahead.
               int sum= Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                if(sum>0)
                {
                    // Cancels this load event; the counter is then decremented so suppression ends
                    // once it reaches zero.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = (sum - 1).ToString();
                         
                }
            }
            catch { }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Tab handling runs for every pressed item, before the button check.
            HandleFolder(itemEvent);

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "UpdCstBtn")
            {
                RunRollUp(form);
            }
        }

        private double GetItemCostFromView(string itemCode, string whsCode)
        {
            if (string.IsNullOrEmpty(itemCode)) return 0;
            QueryManager queryManager = new QueryManager();

            queryManager.CommandText = DynamicCostingQueries.GetItemCostFroDORBEFENItemCost;
            queryManager.AddParameter("ItemCode", itemCode);

            using (CTRecordset record = queryManager.Execute(string.Empty))
            {
                // Returns the cost from the first row whose warehouse matches, or from the first
                // row at all when whsCode is empty. Example: rows (01, 5.0) and (02, 7.5) give 7.5
                // for "02", 5.0 for "", and 0 for "03".
                for (int i = 0; i < record.RecordCount; i++)
                {
                    var whs = (string)record.Fields.Item("WhsCode").Value;
                    double cost = (double)record.Fields.Item("ItemCost").Value;

                    if (string.IsNullOrEmpty(whsCode) || whs == whsCode)
                    {
                        return cost;
                    }
                    // Advances only after a row that did not match, because a match returns at
                    // once.
                    record.MoveNext();
                }
            }
            return 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Clears the three item fields whenever the form status changes; a missing data
                // source throws and is ignored by the empty catch.
                using (var form = menuEvent.CurrentDisposableForm)
                {
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = "";


                }
            }
            catch { }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Drops this form's cached costs when it closes, so entries do not build up for closed
            // form UIDs.
            if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                ItemCostingForm.CostHolder.Remove(FormUID);
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Only events from item-costing forms are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
        }
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            // Both item and revision are required; otherwise no lookup is made.
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
            {
                return "";
            }

            try
            {
                // Any exception yields an empty string, the same as missing input, so callers
                // cannot tell a failure from "no BOM".
                return ItemUtils.Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {               
                return "";
            }
         }
        /// <summary>
        /// Each tab maps to a pane level (1 to 4) and its matrix. The form is frozen while the pane
        /// switches and the matrices are re-sorted, then unfrozen.
        /// </summary>
        private void HandleFolder(PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (form.TypeEx == "DORBEFEN_ItmCst")
                {
                    if (itemEvent.ItemUID == "CstDtsTab")
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CstDtsMtx";
                        form.PaneLevel = 1;

                        // Matrices are re-sorted after every tab switch, once the new pane is
                        // visible.
                        ItemCostingDataEventHandler.SortMatrixes(form);

                        form.Freeze( false);
                    }
                    else if (itemEvent.ItemUID == "CoprodTab")
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CoprodMtx";
                        form.PaneLevel = 2;

                        ItemCostingDataEventHandler.SortMatrixes(form);

                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "ScrapTab")
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "ScrapMtx";
                        form.PaneLevel = 3;

                        ItemCostingDataEventHandler.SortMatrixes(form);

                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "RolCstTab")
                    {
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "RldCPrMtx";
                        form.PaneLevel = 4;

                        ItemCostingDataEventHandler.SortMatrixes(form);

                        form.Freeze( false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Tab-switch errors are reported through the shared exception handler instead of
                // propagating to the event pipeline.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
