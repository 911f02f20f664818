/*
 * Handles UI events for forms of type "DORBEFEN_ItmCst". Item presses switch between four tabbed
 * panes, each tied to one matrix, and the update button starts a cost roll-up. Matrix loads are
 * cancelled while the form's "Load" counter is positive. A status change clears the header fields,
 * and closing the form drops its entry from ItemCostingForm.CostHolder. HandleEvent limits all of
 * this to the one form type.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Infrastructure;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.RecordTypes;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using CylaLia.ProcessForce.Models;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    internal partial class ItemCostingEventHandler : ApplicationItemEvent
    {
        public ItemCostingEventHandler()
        {
            // These four matrix UIDs are the same ones HandleFolder assigns to
            // form.Settings.MatrixUID, one per pane.
            validatingControls = new List<string>();
            validatingControls.Add("CstDtsMtx");
            validatingControls.Add("CoprodMtx");
            validatingControls.Add("ScrapMtx");
            validatingControls.Add("RldCPrMtx");
        }

        #region Public Methods

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" holds a countdown stored as text. A non-numeric value makes Convert
                // throw, and the empty catch below then lets the load go ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                if (load > 0)
                {
                    // Cancels this load and counts down by one. With Load = "2", the next two
                    // loads are blocked (2→1→0), and the third goes through.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = (load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs on every item press, before the button check. HandleFolder logs its own
                // errors instead of throwing them.
                HandleFolder(itemEvent);
                global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "UpdCstBtn")
                {
                    // The roll-up only starts from the update-cost button; pressing a tab only
                    // switches panes.
                    RunRollUp(form);
                }
            }
            catch (Exception ex)
            {

                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
           
        }

        /// <summary>
        /// Returns the cost from the first row whose WhsCode equals whsCode. If whsCode is null or
        /// empty, it returns the first row's cost. It returns 0 when itemCode is empty or no row
        /// matches.
        /// </summary>
        private double GetItemCostFromView(string itemCode, string whsCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                return 0;

            QueryManager query = new QueryManager();
            query.CommandText = DynamicCostingQueries.GetItemCostFroDORBEFENItemCost;
            query.AddParameter("ItemCode", itemCode);
            using (CTRecordset rs = query.Execute(string.Empty))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    string location = rs.Fields.Item("WhsCode").Value;
                    double cost = rs.Fields.Item("ItemCost").Value;
                    
                    if (string.IsNullOrEmpty(whsCode) || location == whsCode)
                    {
                        return cost;
                    }

                    // The cursor moves only after a non-matching row, and the loop stops after
                    // RecordCount rows.
                    rs.MoveNext();
                }
            }
            return 0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // The using block disposes the form wrapper even when setting a field fails; any
                // exception is swallowed.
                using (DisposableForm form = menuEvent.CurrentDisposableForm)
                {
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    // The three text fields are set to empty, but this field is set to "0" rather
                    // than empty.
                    form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                }
            }
            catch
            {
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // CostHolder is keyed by form UID. Removing the key on close keeps the entry from
                // outliving its form.
                if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                {
                    ItemCostingForm.CostHolder.Remove(FormUID);
                }
            }
            catch (Exception ex)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from "DORBEFEN_ItmCst" forms reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Returns "" when either code is missing or when the lookup throws, so callers get a
        /// string in every case. An empty first argument is passed to GetBomCode.
        /// </summary>
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
            {
                return "";
            }

            try
            {
                return API.Tools.ItemUtils.Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {
                return "";
            }
        }

        private void HandleFolder(PItemEvent itemEvent)
        {
            try
            {
                global::SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // Tab UIDs map to panes as follows: CstDtsTab → 1/CstDtsMtx, CoprodTab →
                // 2/CoprodMtx, ScrapTab → 3/ScrapMtx, RolCstTab → 4/RldCPrMtx. Any other item
                // changes nothing.
                if(form.TypeEx == "DORBEFEN_ItmCst")
                {
                    if (itemEvent.ItemUID == "CstDtsTab")
                    {
                        //cost details
                        form.Freeze(true);
                        // Freeze wraps the switch so the form redraws once, after the settings
                        // target, pane and sorting have all changed.
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CstDtsMtx";
                        form.PaneLevel = 1;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "CoprodTab")
                    {
                        //co product
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CoprodMtx";
                        // PaneLevel picks which items are shown. The matrix must match the level,
                        // or form settings would apply to a hidden matrix.
                        form.PaneLevel = 2;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);

                    }
                    else if (itemEvent.ItemUID == "ScrapTab")
                    {
                        //scrap
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "ScrapMtx";
                        // Each branch sorts the matrixes again after the pane changes, through the
                        // shared static helper.
                        form.PaneLevel = 3;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "RolCstTab")
                    {
                        //rolled up costs
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        // The rolled-up costs pane has its own matrix, RldCPrMtx, which is also
                        // listed in validatingControls.
                        form.Settings.MatrixUID = "RldCPrMtx";
                        form.PaneLevel = 4;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                }
            
               
            }
            catch (Exception ex)
            {
                // The error is registered rather than rethrown, so a failed pane switch does not
                // stop OnItemPressedAfter from checking for the update button.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        #endregion Private Methods
    }
}
