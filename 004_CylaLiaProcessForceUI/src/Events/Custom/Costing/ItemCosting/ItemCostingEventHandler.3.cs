/*
 * Handles item, menu and form events for the item costing form, and only for forms whose type is
 * "DORBEFEN_ItmCst", as HandleEvent checks. An item press first runs HandleFolder, which switches
 * the visible pane and the matrix that the form settings point at. Pressing the update cost button
 * then also calls RunRollUp. A matrix load is cancelled while the "Load" counter in the form's
 * user data sources is above zero, and each cancelled load lowers that counter by one. Closing the
 * form removes its entry from the shared ItemCostingForm.CostHolder, which is keyed by form UID.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Disposable.Form;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.DynamicCosting.RollUp;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Costing.ItemCosting;
using CylaLia.Core.DI.Database;
using System.Transactions;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.ItemCosting
{
    [EnableEvent("DORBEFEN_ItmCst")]
    partial class ItemCostingEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemCostingEventHandler() : base()
        {
            // These are the same four matrix UIDs that HandleFolder assigns to Settings.MatrixUID,
            // one for each tab pane.
            this.validatingControls = new List<string>();
            this.validatingControls.Add("CstDtsMtx");
            this.validatingControls.Add("CoprodMtx");
            this.validatingControls.Add("ScrapMtx");
            this.validatingControls.Add("RldCPrMtx");
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { 
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                
                int intNum = 0;
                // A missing or non-numeric "Load" value throws, and the exception is swallowed
                // here, so intNum stays 0 and the load goes ahead.
                try { intNum = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").ValueEx); }
                catch { }
                if (intNum > 0)
                {
                    // With "Load" set to "2", the next two matrix loads are cancelled and the
                    // counter drops to "1" and then to "0". The third load proceeds normally.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").ValueEx = (intNum - 1).ToString();
                }

                return;
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // HandleFolder runs on every item press, before the button check below, and it
                // ignores any item that is not one of the four tabs.
                HandleFolder(itemEvent);
                SAPbouiCOM.Form c_frm;
                c_frm = itemEvent.CurrentForm;

                if (itemEvent.ItemUID == "UpdCstBtn")
                    RunRollUp(c_frm);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        /// <summary>
        /// Returns the ItemCost of the first row whose WhsCode equals whsCode, or of the first row
        /// when whsCode is empty. Returns 0.0 when itemCode is empty or when no row matches.
        /// </summary>
        private double GetItemCostFromView(string itemCode, string whsCode)
        {
            if (string.IsNullOrEmpty(itemCode))
                return 0.0;

            CylaLia.Core.DI.Database.QueryManager queryManager = new CylaLia.Core.DI.Database.QueryManager();
            queryManager.CommandText = DynamicCostingQueries.GetItemCostFroDORBEFENItemCost;
            queryManager.AddParameter("ItemCode", itemCode);

            // The using block disposes the recordset even when the loop returns early with a
            // match.
            using (CylaLia.Core.DI.Database.CTRecordset rs = queryManager.Execute(string.Empty))
            {
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    string whs = rs.Fields.Item("WhsCode").Value;
                    double itemCost = rs.Fields.Item("ItemCost").Value;
                    // An empty warehouse code acts as a wildcard, so the first row returned by the
                    // query wins regardless of its warehouse.
                    if (string.IsNullOrEmpty(whsCode) || whs == whsCode)
                        return itemCost;
                    rs.MoveNext();
                }
            }

            return 0.0;
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                // Disposing the wrapper ends the handler's use of the form object once the three
                // fields have been cleared.
                using (DisposableForm selectedForm = menuEvent.CurrentDisposableForm)
                {
                    {
                        // When the form status changes, the item name, unit and the "OITCItmVN"
                        // fields are blanked.
                        selectedForm.DataSources.UserDataSources.Item("OITCItmNm").ValueEx = string.Empty;
                        selectedForm.DataSources.UserDataSources.Item("OITCItmUm").ValueEx = string.Empty;
                        selectedForm.DataSources.UserDataSources.Item("OITCItmVN").ValueEx = string.Empty;
                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        public override void OnFormCloseAfter(string FormUID, ref Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // CostHolder is static and shared by all open costing forms. Removing the closed
                // form's key keeps the dictionary from holding data for a form that no longer
                // exists.
                if (ItemCostingForm.CostHolder.ContainsKey(FormUID))
                    ItemCostingForm.CostHolder.Remove(FormUID);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Every override in this class relies on this filter to receive events only from the
            // item costing form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItmCst";
        }

        private string GetBillOfMaterialsCode(string itemCode, string revCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revCode))
                return "";
            try
            {
                // The first argument is passed as an empty string.
                return ItemUtils.Technology.GetBomCode("", itemCode, revCode);
            }
            catch
            {
                // Any lookup exception is turned into an empty string, so callers cannot tell a
                // failed lookup apart from missing input.
                return "";
            }

        }



        /// <summary>
        /// Each tab ID is mapped to a pane level and a matrix: CstDtsTab to 1/CstDtsMtx, CoprodTab
        /// to 2/CoprodMtx, ScrapTab to 3/ScrapMtx, and RolCstTab to 4/RldCPrMtx.
        /// </summary>
        private void HandleFolder(CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;

                if (frm.TypeEx == "DORBEFEN_ItmCst")
                {
                    if (itemEvent.ItemUID == "CstDtsTab")
                    {
                        // Freezing the form suppresses redrawing while the settings target, the
                        // pane and the sort order change together.
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        // Pointing Settings at the active tab's matrix makes the form settings
                        // apply to the grid the user is currently viewing.
                        frm.Settings.MatrixUID = "CstDtsMtx";
                        frm.PaneLevel = 1;
                        // The matrixes are re-sorted after every pane switch, so the newly shown
                        // grid appears sorted.
                        ItemCostingDataEventHandler.SortMatrixes(frm);
                        frm.Freeze(false);

                    }
                    else if (itemEvent.ItemUID == "CoprodTab")
                    {
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "CoprodMtx";
                        frm.PaneLevel = 2;
                        ItemCostingDataEventHandler.SortMatrixes(frm);
                        frm.Freeze(false);

                    }
                    else if (itemEvent.ItemUID == "ScrapTab")
                    {
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "ScrapMtx";
                        frm.PaneLevel = 3;
                        ItemCostingDataEventHandler.SortMatrixes(frm);
                        frm.Freeze(false);

                    }
                    else if (itemEvent.ItemUID == "RolCstTab")
                    {
                        frm.Freeze(true);
                        frm.Settings.Enabled = true;
                        frm.Settings.MatrixUID = "RldCPrMtx";
                        frm.PaneLevel = 4;
                        ItemCostingDataEventHandler.SortMatrixes(frm);
                        frm.Freeze(false);

                    }
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

            }
        }

    }
}
