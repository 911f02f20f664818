/*
 * Drives the costs comparison form in SAP Business One. It narrows and applies choose-from-list
 * picks, runs the cost refresh and opens linked master data, all through a costs comparison
 * document built from the form. Most handlers follow the same cycle: create an empty document from
 * the factory, call LoadFromForm, change fields, call LoadToForm, then switch the form to update
 * mode unless it is in add mode. Picking a bill of materials sets the item and revision, which
 * GetRoutings later uses to limit the routings list. Every applied pick zeroes the example
 * batch-size cost totals through ResetCosts, and each COM object taken from the event or form is
 * released in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using CylaLia.ProcessForce.API.Queries.CostingQueries;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;
using PItemEvent = CylaLia.Core.UI.Events.PItemEvent;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// HandleEvent accepts only this same form type.
    /// </summary>
    [EnableEvent("DORBEFEN_CostsComp")]
    internal class CostsComparisonEventHandler : ApplicationItemEvent
    {
        public CostsComparisonEventHandler()
            : base()
        {
            // These item UIDs are the ones whose changed values trigger the reload in
            // OnValidateAfter.
            ControlsToValidate = new List<string>(1);
            ControlsToValidate.Add("ItmCodeTbx");
            ControlsToValidate.Add("RevCodeTbx");
            ControlsToValidate.Add("CostCatTbx");
            ControlsToValidate.Add("RtgCodeTbx");
            ControlsToValidate.Add("DORBEFEN_CMP1");

        }
        /// <summary>
        /// Before the routings list opens, limits it to the routings found for the form's current
        /// item and revision. When there are none, including when the item or revision is empty, it
        /// shows a message and cancels the event so the list does not open.
        /// </summary>
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form sboForm = itemEvent.CurrentForm;
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                try
                {
                    if (cflEvent.ChooseFromListUID == "CFL_Routings")
                    {
                        // The document is built from the current form values only to read the item
                        // code and revision code, and it is not written back to the form here.
                        ICostsComparison udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                        List<string> routings = GetRoutings(udo.U_ItemCode, udo.U_RevisionCode);
                        if (routings.Count == 0)
                        {
                            StatusBarTools.DisplayMessage("CostsComparisonThereAreNoRoutingsOrTheDataIsInsufficientMessage");
                            SetBubbleEvent(false);
                            return;
                        }
                        ChooseFromListCollection cflColection = sboForm.ChooseFromLists;
                        ChooseFromList cfl = cflColection.Item(cflEvent.ChooseFromListUID);
                        try
                        {
                            // The conditions set here are an OR over every code returned by
                            // GetRoutings, and the check above guarantees the list is not empty.
                            cfl.SetConditions(GetRoutingConditions(routings));
                        }
                        finally
                        {
                            // Both objects are released in finally, so they are freed even if
                            // SetConditions throws.
                            Memory.ReleaseComObject(cfl);
                            Memory.ReleaseComObject(cflColection);
                        }
                    }
                }
                finally
                {
                    // Runs for every list UID, not only the routings one, because the event and
                    // form wrappers are always taken.
                    Memory.ReleaseComObject(cflEvent);
                    Memory.ReleaseComObject(sboForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Applies a choose-from-list selection to the form using only the first selected row
        /// (index 0). Nothing happens when the table is null or has no rows. Picks made while the
        /// form is in find mode change nothing for all three lists.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                DataTable dt = cflEvent.SelectedObjects;
                try
                {
                    if (dt != null)
                    {
                        DataRows rows = dt.Rows;
                        try
                        {
                            if (rows.Count > 0)
                            {
                                Form sboForm = itemEvent.CurrentForm;
                                try
                                {
                                    if (cflEvent.ChooseFromListUID == "CFL_BillOfMaterials")
                                    {
                                        // In find mode the method returns without building or
                                        // changing the document, and the finally blocks still run.
                                        if (sboForm.Mode == BoFormMode.fm_FIND_MODE)
                                        {
                                            return;
                                        }
                                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                                        // The item and revision come from the chosen bill of
                                        // materials row. The routing code is cleared because
                                        // GetRoutings looks routings up per item and revision, so
                                        // an earlier routing may not belong to the new pair.
                                        udo.U_ItemCode = dt.GetValue("U_ItemCode", 0);
                                        udo.U_RevisionCode = dt.GetValue("U_Revision", 0);
                                        udo.U_RoutingCode = "";
                                        // A batch size of 0 is replaced with 1 before it goes to
                                        // the default example batch line, so 0 becomes 1 and 25
                                        // stays 25.
                                        double batchSize = dt.GetValue("U_BatchSize", 0);
                                        SetDefaultBatchSize(udo, batchSize == 0 ? 1 : batchSize);
                                        // Costs are zeroed before LoadToForm so the form shows the
                                        // cleared totals together with the new keys.
                                        ResetCosts(udo);
                                        ((UIUDOBean)udo).LoadToForm(sboForm);
                                        // This runs after LoadToForm, so the batch-size matrix is
                                        // set from a document that already carries the new default
                                        // batch size.
                                        CostsComparisonDataEventHandler.SetBatchSizeMatrix(sboForm, udo);
                                        // Add mode is kept as it is, and any other mode is set to
                                        // update so the change counts as an edit.
                                        if (sboForm.Mode != BoFormMode.fm_ADD_MODE)
                                            sboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    else if (cflEvent.ChooseFromListUID == "CFL_CostCategories")
                                    {
                                        if (sboForm.Mode == BoFormMode.fm_FIND_MODE)
                                        {
                                            return;
                                        }
                                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                                        // Only the cost category changes here; item, revision and
                                        // routing keep their values, but costs are still reset.
                                        udo.U_CostCategoryCode = dt.GetValue("U_CostCode", 0);
                                        ResetCosts(udo);
                                        ((UIUDOBean)udo).LoadToForm(sboForm);
                                        if (sboForm.Mode != BoFormMode.fm_ADD_MODE)
                                            sboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                    }
                                    else if (cflEvent.ChooseFromListUID == "CFL_Routings")
                                    {
                                        // Applies the same find-mode rule as the other two lists,
                                        // written as a positive test instead of an early return.
                                        if (sboForm.Mode != BoFormMode.fm_FIND_MODE)
                                        {
                                            var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                                            ((UIUDOBean)udo).LoadFromForm(sboForm);
                                            udo.U_RoutingCode = dt.GetValue("U_RtgCode", 0);
                                            ResetCosts(udo);
                                            ((UIUDOBean)udo).LoadToForm(sboForm);
                                            if (sboForm.Mode != BoFormMode.fm_ADD_MODE)
                                                sboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                        }
                                    }
                                }
                                finally
                                {
                                    // Runs on every path, including the early find-mode returns,
                                    // before the form wrapper is released.
                                    sboForm.Freeze(false);
                                    Memory.ReleaseComObject(sboForm);
                                }
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }
                finally
                {
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(cflEvent);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Handles presses before the platform processes them. RefreshBtn checks the required
        /// fields and the data layer, then recomputes costs. The three link items cancel the
        /// default action and open a related form instead. Errors raised inside are registered and
        /// displayed rather than thrown.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var sboForm = itemEvent.CurrentForm;
                try
                {
                    if (itemEvent.ItemUID == "RefreshBtn")
                    {
                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                        // The three checks run in order and stop at the first missing value, so
                        // only one message shows: with both item and revision empty, only the item
                        // message appears. These returns do not cancel the press.
                        if (string.IsNullOrEmpty(udo.U_ItemCode))
                        {
                            StatusBarTools.DisplayMessage("CostsComparisonItemCodeIsNotDefinedMessage");
                            return;
                        }
                        if (string.IsNullOrEmpty(udo.U_RevisionCode))
                        {
                            StatusBarTools.DisplayMessage("CostsComparisonRevisionCodeIsNotDefinedMessage");
                            return;
                        }
                        if (string.IsNullOrEmpty(udo.U_CostCategoryCode))
                        {
                            StatusBarTools.DisplayMessage("CostsComparisonCostCategoryCodeIsNotDefinedMessage");
                            return;
                        }
                        // Any exception from checking the layer state or opening the connection is
                        // handled like a missing configuration: two error messages are shown and
                        // the refresh is skipped.
                        try
                        {
                            // Refresh needs an active data layer; otherwise three messages explain
                            // the setup and the method returns.
                            if (DataLayer.GetLayerState("") != DataLayerState.Active)
                            {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_DataLayerIsNotInitialized");
                                return;
                            }

                            // The connection is opened only as a probe and is disposed at once by
                            // the using block. A null connection means the data layer cannot be
                            // reached.
                            using(DbConnection conn = DataLayer.GetConnection("")) 
                            {
                              if(conn == null)
                              {
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                                StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                                return;
                              }
                            }
                        }
                        catch 
                        {
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingHowToConfigureCylaLiaLicenseServerConnectionInfo");
                            StatusBarTools.DisplayErrorMessage("DORBEFEN_CostRollUp_NewCostingRequiresCylaLiaLicenseServerConfiguredError");
                            return;
                        }
                        StatusBarTools.DisplayMessage("CostsComparisonCostsRefreshingMessage");
                        // Refresh runs on the document loaded from the form, and its results reach
                        // the form only through the following LoadToForm.
                        udo.Refresh();
                        ((UIUDOBean)udo).LoadToForm(sboForm);
                        StatusBarTools.DisplayMessage("CostsComparisonCostsWereRefreshedMessage");
                        // Only OK mode is switched, so add mode and update mode stay as they are
                        // after a refresh.
                        if (sboForm.Mode == BoFormMode.fm_OK_MODE)
                            sboForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    else if (itemEvent.ItemUID == "RevCodeLnk")
                    {
                        // Cancelling first suppresses the link's default action even when the item
                        // code is empty and nothing opens.
                        SetBubbleEvent(false);
                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                        if (string.IsNullOrEmpty(udo.U_ItemCode))
                        {
                            return;
                        }
                        // The item details record key is looked up by item code, and an empty
                        // string is passed as the key when no record exists.
                        FormOpener.OpenMasterDataForm("DORBEFEN_1", GetItemDetailsCode(udo.U_ItemCode), ObjectTypes.DORBEFEN_ItemDetails, false);
                    }
                    else if (itemEvent.ItemUID == "CostCatLnk")
                    {
                        SetBubbleEvent(false);
                        FormDispatcher.Dispatch("DORBEFEN_CCCT").LoadForm();
                    }
                    else if (itemEvent.ItemUID == "RtgCodeLnk")
                    {
                        SetBubbleEvent(false);
                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                        if (string.IsNullOrEmpty(udo.U_RoutingCode))
                        {
                            return;
                        }
                        // Opens the routing master data form by the record key found for the
                        // routing code, which is empty when no record matches.
                        FormOpener.OpenMasterDataForm("DORBEFEN_13", GetRoutingCode(udo.U_RoutingCode), ObjectTypes.DORBEFEN_Routing, false);
                    }
                }
                catch (Exception ex)
                {
                    // Errors from any branch, including Refresh, are shown here and not rethrown.
                    // The outer catch therefore only sees failures from getting or releasing the
                    // form.
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(sboForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the user data source "Load" as a countdown of matrix loads to skip. While its value
        /// is above zero, each load is cancelled and the value drops by one. For example, "2"
        /// cancels two loads, leaving "1" and then "0", after which loads go ahead. A value that
        /// Convert.ToInt32 cannot parse is swallowed by the empty catch, and that load is not
        /// cancelled.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                Form sboForm = itemEvent.CurrentForm;
                DataSource dataSources = sboForm.DataSources;
                UserDataSources usrDataSourecs = dataSources.UserDataSources;
                UserDataSource uds = usrDataSourecs.Item("Load");
                try
                {
                    int i = Convert.ToInt32(uds.ValueEx);
                    if (i > 0)
                    {
                        SetBubbleEvent(false);
                        uds.ValueEx = (i - 1).ToString();
                    }
                }
                catch
                {
                }
                finally
                {
                    Memory.ReleaseComObject(uds);
                    Memory.ReleaseComObject(usrDataSourecs);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(sboForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a watched control changes outside find mode, round-trips the document: it loads it
        /// from the form and writes it straight back, so the form is rewritten from a document
        /// built from its current values.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // FormMode is an int here, so the enum is cast for the comparison. Together the
                // three conditions limit the reload to real edits of the five registered items.
                if (itemEvent.ItemChanged && ControlsToValidate.Contains(itemEvent.ItemUID) && itemEvent.FormMode != (int)SAPbouiCOM.BoFormMode.fm_FIND_MODE)
                {
                    Form sboForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing hides the redraws caused by LoadToForm, and the finally block
                        // unfreezes the form even when the reload fails.
                        sboForm.Freeze(true);
                        var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_CostsComparison) as ICostsComparison;
                        ((UIUDOBean)udo).LoadFromForm(sboForm);
                        ((UIUDOBean)udo).LoadToForm(sboForm);
                    }
                    catch (Exception ex)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                    finally
                    {
                        sboForm.Freeze(false);
                        Memory.ReleaseComObject(sboForm);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only when the form type is exactly "DORBEFEN_CostsComp", using a
        /// case-sensitive comparison.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_CostsComp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void ResetCosts(ICostsComparison udo)
        {
            int count = udo.ExampleBatchSizes.Count;
            for (int i = count - 1, j = 0; j < i; j++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(j);
                udo.ExampleBatchSizes.U_TCMaterial = 0;
                udo.ExampleBatchSizes.U_TCResources = 0;
                udo.ExampleBatchSizes.U_TCFixOH = 0;
                udo.ExampleBatchSizes.U_TCVarOH = 0;
                udo.ExampleBatchSizes.U_TCTotal = 0;
            }
        }

        /// <summary>
        /// Writes the batch size into every line flagged as default ("Y"), so two flagged lines
        /// would both get it. When no line is flagged, the last line is filled in as the default
        /// with a translated description, and Add is then called on the lines collection.
        /// </summary>
        private void SetDefaultBatchSize(ICostsComparison udo, double batchSize)
        {
            int count = udo.ExampleBatchSizes.Count;
            bool foundDefaultBatch = false;
            for (int i = 0; i < count; i++)
            {
                udo.ExampleBatchSizes.SetCurrentLine(i);
                if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                {
                    foundDefaultBatch = true;
                    udo.ExampleBatchSizes.U_BatchSize = batchSize;
                }
            }
            if (!foundDefaultBatch)
            {
                udo.ExampleBatchSizes.SetCurrentLine(count - 1);
                udo.ExampleBatchSizes.U_IsDefault = "Y";
                udo.ExampleBatchSizes.U_BatchSize = batchSize;
                udo.ExampleBatchSizes.U_Description = Translation.GetTranslatedMessage("CostsComparisonDefaultBatchSizeValue");
                udo.ExampleBatchSizes.Add();
            }
        }

        /// <summary>
        /// Returns the routing codes for an item and revision pair. The list is empty when either
        /// code is null or empty, or when the query returns no rows, and the caller treats an empty
        /// list as a reason to cancel.
        /// </summary>
        private List<string> GetRoutings(string itemCode, string revisionCode)
        {
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(revisionCode))
            {
                return new List<string>(1);
            }
            CostingBaseQueries queries = new CostingBaseQueries();
            using (CTRecordset rs = queries.GetCostsComparisonRoutings("", itemCode, revisionCode))
            {
                if (rs.RecordCount == 0)
                {
                    return new List<string>(1);
                }
                List<string> routings = new List<string>(1);
                // Reads RecordCount rows and advances with MoveNext after each read, so codes come
                // back in recordset order with duplicates kept.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    routings.Add(rs.Fields.Item("RoutingCode").Value);
                    rs.MoveNext();
                }
                return routings;
            }
        }

        /// <summary>
        /// Builds one equality condition on U_RtgCode per routing, joined by OR, with an extra
        /// bracket around the whole group. For three codes A, B and C the brackets give ((A) OR (B)
        /// OR (C)). For a single code the first and last cases meet, giving ((A)). An empty list
        /// yields no conditions.
        /// </summary>
        private Conditions GetRoutingConditions(List<string> routings)
        {
            Conditions cons = new Conditions();
            var count = routings.Count;
            for (int i = 0; i < count; i++)
            {
                Condition con = cons.Add();
                // The first condition opens an extra bracket that only the last condition closes,
                // which wraps the OR chain as one group.
                if (i == 0)
                {
                    con.BracketOpenNum = 2;
                }
                else
                {
                    con.BracketOpenNum = 1;
                }
                con.Alias = "U_RtgCode";
                con.Operation = BoConditionOperation.co_EQUAL;
                con.CondVal = routings[i];
                // The last condition gets no relationship, so the chain ends without a trailing
                // OR.
                if (i == count - 1)
                {
                    con.BracketCloseNum = 2;
                }
                else
                {
                    con.BracketCloseNum = 1;
                    con.Relationship = BoConditionRelationship.cr_OR;
                }
            }
            return cons;
        }

        /// <summary>
        /// Looks up the record key in the item details table by item code. It returns the first
        /// row's Code, or an empty string when no row matches.
        /// </summary>
        private string GetItemDetailsCode(string itemCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_OIDT";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_ItemCode");

            using (CTRecordset rs = qm.ExecuteSimpleParameters("", itemCode))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Runs the same lookup against the routing table, mapping a routing code to its record
        /// key, or to an empty string when no record exists.
        /// </summary>
        private string GetRoutingCode(string rtgCode)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "@DORBEFEN_ORTG";
            qm.SetSimpleResultFields("Code");
            qm.SetSimpleWhereFields("U_RtgCode");

            using (CTRecordset rs = qm.ExecuteSimpleParameters("", rtgCode))
            {
                if (rs.RecordCount == 0)
                {
                    return "";
                }
                return rs.Fields.Item("Code").Value;
            }
        }
    }
}
