/*
 * Handles item events for forms of type DORBEFEN_ItmCst. Pressing a tab binds the form settings to
 * that tab's matrix, shows its pane and re-sorts the matrices, and the UpdCstBtn button passes the
 * form to RunRollUp. A "Load" counter in a user data source cancels that many matrix-load events,
 * counting down by one each time. Closing a form drops its entry from the static
 * ItemCostingForm.CostHolder keyed by form UID, and a form status change blanks three item display
 * fields.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Disposable;
using CylaLia.Core.DI.Database;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.Base;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.Documents.Costing.ItemCosting;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    #region ItemCostingEventHandler

    [EnableEvent("DORBEFEN_ItmCst")]
    internal partial class ItemCostingEventHandler : ApplicationItemEvent
    {
        public ItemCostingEventHandler()
        {
            // Lists the same four matrix UIDs that HandleFolder binds to the form settings, one
            // per tab.
            validatingControls = new List<string>();
            validatingControls.Add("CstDtsMtx");
            validatingControls.Add("CoprodMtx");
            validatingControls.Add("ScrapMtx");
            validatingControls.Add("RldCPrMtx");
        }

        #region EventHandlers

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // If the data source is missing or not numeric, the empty catch swallows the
                    // error and the matrix load goes ahead. Example: "2" cancels the next two
                    // loads (2→1→0), and the third proceeds.
                    int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx);
                    if (Load > 0)
                    {
                        // Cancels this matrix load; the counter is then stored back one lower.
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").ValueEx = (Load - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs on every item press before the button check; HandleFolder filters on form
                // type and tab UID itself and logs its own errors, so a tab failure does not stop
                // RunRollUp.
                HandleFolder(itemEvent);
                Form form = itemEvent.CurrentForm;
                if (itemEvent.ItemUID == "UpdCstBtn")
                {
                    RunRollUp(form);
                }
            }
            catch (Exception e) { throw; }
        }

        /// <summary>
        /// Returns the ItemCost of the first row whose WhsCode equals whsCode, or of the first row
        /// at all when whsCode is empty. Returns 0 for an empty item code, an empty result or no
        /// matching warehouse. Example: rows (01, 5.0), (02, 7.5) give 7.5 for "02" and 5.0 for "".
        /// </summary>
        private double GetItemCostFromView(string itemCode, string whsCode)
        {
            if (String.IsNullOrEmpty(itemCode))
            {
                return 0;
            }

            var qm = new QueryManager()
            {
                CommandText = DynamicCostingQueries.GetItemCostFroDORBEFENItemCost
            };
            qm.AddParameter("ItemCode", itemCode);

            using (var rs = qm.Execute())
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    string vWhsCode = rs.Fields.Item("WhsCode").Value;
                    double vCost = rs.Fields.Item("ItemCost").Value;

                    if (string.IsNullOrEmpty(whsCode) || vWhsCode == whsCode)
                        return vCost;

                    // Reached only when the current row did not match, since a match returns at
                    // once.
                    rs.MoveNext();
                }
            }

            return 0;
        }

        [Log]
        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // The using block disposes the form wrapper once the three fields are cleared.
                    using (DisposableForm form = menuEvent.CurrentDisposableForm)
                    {
                        form.DataSources.UserDataSources.Item("OITCItmNm").ValueEx  = string.Empty;
                        form.DataSources.UserDataSources.Item("OITCItmUm").ValueEx  = string.Empty;
                        form.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    }
                }
                catch { }
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // CostHolder is static, so without this removal a closed form's entry would stay
                // for the life of the process and a later form reusing the UID would find it.
                if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                {
                    ItemCostingForm.CostHolder.Remove(FormUID);
                }
            }
            catch (Exception e) { throw; }
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the item costing form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Returns an empty string when the item or revision code is missing, or when
        /// Technology.GetBomCode throws; the empty catch discards the error. The first argument is
        /// always passed as an empty string.
        /// </summary>
        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (String.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode)) return "";
            try
            {
                return Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {

            }
            return "";
        }

        #endregion

        private void HandleFolder(PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // Other form types fall through with no change.
                if (form.TypeEx == "DORBEFEN_ItmCst")
                {
                    if (itemEvent.ItemUID == "CstDtsTab")
                    {
                        // The form stays frozen while the pane level and matrix binding change and
                        // the matrices are re-sorted, then redraws once on unfreeze.
                        form.Freeze(true);
                        form.Settings.Enabled = true;
                        form.Settings.MatrixUID = "CstDtsMtx";
                        // Pane levels 1 to 4 match the tabs CstDtsTab, CoprodTab, ScrapTab and
                        // RolCstTab in order; only controls on the chosen level are shown.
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
            catch (Exception e)
            {
                // Errors are registered rather than rethrown, so the caller goes on to its button
                // check.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }
    }
    #endregion
}
