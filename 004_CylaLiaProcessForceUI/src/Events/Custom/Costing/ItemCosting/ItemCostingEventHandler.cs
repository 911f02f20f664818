/*
 * Handles UI item events for forms of type "DORBEFEN_ItmCst" and ignores all other forms. Tab
 * presses switch the pane and the form's settings matrix, and pressing "UpdCstBtn" starts
 * RunRollUp. A "Load" counter in the form's user data sources cancels that many matrix loads.
 * Closing a form drops its entry from ItemCostingForm.CostHolder, and a status change clears three
 * item-description fields.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    internal partial class ItemCostingEventHandler : ApplicationItemEvent
    {
        public ItemCostingEventHandler()
        {
            // One matrix UID for each tab that HandleFolder switches to: details, coproducts,
            // scrap and rolled cost.
            validatingControls = new List<string>();
            validatingControls.Add("CstDtsMtx");
            validatingControls.Add("CoprodMtx");
            validatingControls.Add("ScrapMtx");
            validatingControls.Add("RldCPrMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // Cancels matrix loads while the counter is positive. For example, "2" cancels the
                // next two loads, leaving 1 and then 0, and the third load goes ahead. A value
                // that can't be parsed as an integer throws, and the empty catch then lets the
                // load proceed.
                int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                if (loadCount > 0)
                {
                    // Setting the bubble flag to false stops the matrix load from going on.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = (loadCount - 1).ToString();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the cost from the first row whose WhsCode equals whsCode, or from the first row
        /// if whsCode is empty. It returns 0 when itemCode is empty or no row matches. For example,
        /// with rows (W1, 5.0) and (W2, 7.0), "W2" gives 7.0, "" gives 5.0 and "W3" gives 0.
        /// </summary>
        private double GetItemCostFromView(string itemCode, string whsCode)
        {
            if (string.IsNullOrEmpty(itemCode))
            {
                return 0;
            }
            QueryManager query = new QueryManager();
            query.CommandText = DynamicCostingQueries.GetItemCostFroDORBEFENItemCost;
            query.AddParameter("ItemCode", itemCode);
            using (CTRecordset recordSet = query.Execute(""))
            {
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    string whsFromView = recordSet.Fields.Item("WhsCode").Value;
                    double costFromView = recordSet.Fields.Item("ItemCost").Value;
                    if (string.IsNullOrEmpty(whsCode) || whsFromView == whsCode)
                    {
                        return costFromView;
                    }
                    // Advances only after a row fails to match, so the loop reads each row at most
                    // once.
                    recordSet.MoveNext();
                }
            }
            return 0;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs for every item press, so tab switches are handled before the button check
            // below.
            HandleFolder(itemEvent);
            Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "UpdCstBtn")
            {
                RunRollUp(form);
            }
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
                using (DisposableForm form = menuEvent.CurrentDisposableForm)
                {
                    // Clears the item name, unit and the third item field when the form's status
                    // changes; any error while doing so is ignored.
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = String.Empty;
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = String.Empty;
                }
            }
            catch
            {
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // CostHolder keeps one entry per open form, keyed by form UID. Removing it on close
            // stops stale entries from piling up.
            if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
            {
                ItemCostingForm.CostHolder.Remove(FormUID);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "DORBEFEN_ItmCst" reach this handler's overrides.
            bool handled = itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
            return handled;
        }

        /// <summary>
        /// Returns "" when either code is empty or when the BOM lookup throws, so callers get an
        /// empty string rather than an exception.
        /// </summary>
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (String.IsNullOrEmpty(itemCode) || String.IsNullOrEmpty(revCode))
            {
                return "";
            }
            try
            {
                return Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Maps each tab to a pane level and matrix: CstDtsTab to 1 with CstDtsMtx, CoprodTab to 2
        /// with CoprodMtx, ScrapTab to 3 with ScrapMtx, and RolCstTab to 4 with RldCPrMtx. Other
        /// item UIDs change nothing.
        /// </summary>
        private void HandleFolder(PItemEvent itemEvent)
        {
            bool frozen = false;
            try
            {
                Form form = itemEvent.CurrentForm;
                if (form.TypeEx == "DORBEFEN_ItmCst")
                {
                    if (itemEvent.ItemUID == "CstDtsTab")
                    {
                        // Freezing holds off redraws while the pane and matrix change. The frozen
                        // flag lets the catch block unfreeze the form if a later step throws.
                        form.Freeze(true);
                        frozen = true;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CstDtsMtx";
                        form.PaneLevel = 1;
                        // Sorts the matrices after the pane has switched to the chosen tab.
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "CoprodTab")
                    {
                        form.Freeze(true);
                        frozen = true;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CoprodMtx";
                        form.PaneLevel = 2;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "ScrapTab")
                    {
                        form.Freeze(true);
                        frozen = true;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "ScrapMtx";
                        form.PaneLevel = 3;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                    else if (itemEvent.ItemUID == "RolCstTab")
                    {
                        form.Freeze(true);
                        frozen = true;
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "RldCPrMtx";
                        form.PaneLevel = 4;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are reported rather than rethrown. If one occurs after Freeze(true), the
                // form is unfrozen here so it keeps redrawing.
                if (frozen)
                {
                    itemEvent.CurrentForm.Freeze(false);
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
    }
}
