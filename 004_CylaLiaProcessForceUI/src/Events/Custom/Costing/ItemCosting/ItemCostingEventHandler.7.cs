/*
 * Handles UI events for forms of type "DORBEFEN_ItmCst", since HandleEvent accepts only that form
 * type. Pressing one of four tab items switches the pane level and the matrix bound to the form
 * settings, then re-sorts the matrices through ItemCostingDataEventHandler. Pressing "UpdCstBtn"
 * calls RunRollUp on the form. A "Load" user data source acts as a countdown that cancels matrix
 * loads while it is positive. The static Form.CostHolder keeps entries keyed by form UID, and an
 * entry is removed when its form closes.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ObjectsHandlers.Forms;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.DynamicCosting;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.API.Tools.Costing;
using CylaLia.ProcessForce.API.Tools.InventoryValuationIntegration;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Forms.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using Form = CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting.ItemCostingForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    using CylaLia.Core.UI.Attributes;

    [EnableEvent("DORBEFEN_ItmCst")]
    internal partial class ItemCostingEventHandler : Core.UI.Events.ApplicationItemEvent
    {
        public ItemCostingEventHandler()
        {
            // Lists the same four matrix UIDs that HandleFolder binds to the form settings.
            validatingControls = new List<string>
            {
                "CstDtsMtx",
                "CoprodMtx",
                "ScrapMtx",
                "RldCPrMtx"
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            int IsForceClosed;
            form = (itemEvent.CurrentForm);

            try
            {
                // "Load" counts the matrix loads still to cancel. For example, a value of 2
                // cancels this load and stores 1, the next load is cancelled and stores 0, and
                // later loads proceed. A missing data source or a non-numeric value falls into the
                // empty catch, and the load goes ahead.
                IsForceClosed = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                if (IsForceClosed > 0)
                {
                    // Setting the bubble flag to false in this before-event cancels the matrix
                    // load.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = (IsForceClosed - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form;
            // HandleFolder runs for every pressed item before the button check, and it ignores any
            // UID other than the four tab items.
            HandleFolder(itemEvent);
            form = (itemEvent.CurrentForm);
            if (itemEvent.ItemUID == "UpdCstBtn")
            {
                RunRollUp(form);
            }
        }

        /// <summary>
        /// Returns the cost from the first row whose WhsCode equals whsCode, or from the first row
        /// at all when whsCode is null or empty. It returns 0 for an empty item code or when no row
        /// matches. Example: for rows ("01", 5.0) and ("02", 7.5), whsCode "02" gives 7.5 and ""
        /// gives 5.0.
        /// </summary>
        private double GetItemCostFromView(string itemCode, string whsCode)
        {
            if (System.String.IsNullOrEmpty(itemCode))
            {
                return 0;
            }

            var query = new QueryManager
            {
                CommandText = DynamicCostingQueries.GetItemCostFroDORBEFENItemCost
            };
            query.AddParameter("ItemCode", itemCode);
            using (var Recordset = query.Execute())
            {
                // Each pass reads the current row and then advances with MoveNext, so the counter
                // only limits the loop to RecordCount rows.
                for (int i = 0; i < Recordset.RecordCount; i++)
                {
                    string odcWhsCode = Recordset.Fields.Item("WhsCode").Value;
                    double itemCost = Recordset.Fields.Item("ItemCost").Value;

                    if (System.String.IsNullOrEmpty(whsCode) || odcWhsCode == whsCode)
                    {
                        return itemCost;
                    }

                    Recordset.MoveNext();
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
                using (var form = menuEvent.CurrentDisposableForm)
                {
                    // Resets four user data sources on every status change. The batch size is set
                    // to "0" rather than left empty, which keeps it numeric.
                    form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = "";
                    form.DataSources.UserDataSources.Item("OITCBtSize").ValueEx = "0";
                }
            }
            catch
            {
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // CostHolder is static and outlives any single form, so removing the entry here stops
            // closed form UIDs from piling up.
            if (Form.CostHolder.ContainsKey(FormUID))
            {
                Form.CostHolder.Remove(FormUID);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result = false;
            result = itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
            return result;
        }

        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            // Yields "" when either code is empty or when GetBomCode throws, so callers see the
            // same result for a missing BOM and a failed lookup.
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode)) return "";
            try
            {
                return ItemUtils.Technology.GetBomCode("", itemCode, revCode);
            }catch
            {
                return "";
            }
        }
        private void HandleFolder(PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                if (form.TypeEx == "DORBEFEN_ItmCst")
                {
                    if (itemEvent.ItemUID == "CstDtsTab")
                    {
                        // Freezing suspends redraw while the pane and settings change, and each
                        // branch unfreezes the form after sorting.
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        // The pane levels map tabs to matrices: CstDtsTab to CstDtsMtx is level 1,
                        // CoprodTab to CoprodMtx is 2, ScrapTab to ScrapMtx is 3, and RolCstTab to
                        // RldCPrMtx is 4.
                        form.Settings.MatrixUID = "CstDtsMtx";
                        form.PaneLevel = 1;
                        ItemCostingDataEventHandler.SortMatrixes(form);
                        form.Freeze(false);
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
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception exc)
            {
                // Any exception raised while switching tabs is passed to ExceptionHandler with its
                // message and the exception object.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
        }
    }
}
