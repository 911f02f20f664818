/*
 * Drives a dialog that gathers dates, memos and numbering series and then creates documents from a
 * pick order or pick receipt. OnValidateAfter refills the default series fields through
 * GetDefSeries whenever the document date item changes. OnItemPressedAfter, on item "1", reads the
 * same user data sources, picks a creation action by the DocType value, runs it, and on success
 * reloads the calling form and related order forms before closing the dialog. Both handlers share
 * the form's user data sources: DocType chooses the branch, DocRefs holds the source document
 * number and BFormUID names the form to reload. The button handler reads whatever the series
 * fields hold at that moment, including values OnValidateAfter wrote there.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Actions;
using CylaLia.ProcessForce.API.Actions.CreateDeliveryFromPickOrder;
using CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue;
using CylaLia.ProcessForce.API.Actions.CreateGoodsIssueFromPickOrderBasedOnProductionIssue;
using CylaLia.ProcessForce.API.Actions.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderMessanger
{
    /// <summary>
    /// Only events from forms of type DORBEFEN_DCF reach this handler; HandleEvent repeats the same
    /// check.
    /// </summary>
    [EnableEvent("DORBEFEN_DCF")]
    public class PickOrderMessangerEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Acts only when the "_DDate" item reports a change. Default series depend on the posting
        /// date, so a new date means new defaults. The date itself is read from the DDaDS user data
        /// source, not from the item.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && itemEvent.ItemUID == "_DDate")
            {
                var form = itemEvent.CurrentForm;
                var docType = form.DataSources.UserDataSources.Item("DocType");
                var sourceDocumentID = form.DataSources.UserDataSources.Item("DocRefs").Value.Trim();

                // Only two DocType codes refresh series here. Any other code, including the
                // maintenance and "15" branches handled on button press, leaves the series fields
                // untouched.
                switch (docType.Value.Trim())
                {
                    case "11111112222":
                        {
                            var docDate = form.DataSources.UserDataSources.Item("DDaDS");
                            var taxDate = form.DataSources.UserDataSources.Item("TDaTDS");
                            var journalMemo = form.DataSources.UserDataSources.Item("JMemDS");
                            var documentMemo = form.DataSources.UserDataSources.Item("DMemDS");
                            var backflushExitSeies = form.DataSources.UserDataSources.Item("BFExt");
                            var backflushEntrySeies = form.DataSources.UserDataSources.Item("BFEnt");
                            var goodsIssueSeries = form.DataSources.UserDataSources.Item("DSerDS");
                            var foodIssueSeries = form.DataSources.UserDataSources.Item("jSerDS");
                            // int.TryParse reads the current jSerDS value before it is
                            // overwritten below. An empty or non-numeric value leaves it at zero,
                            // and the series in this branch are still refreshed.
                            int sourceDocumentKeyNum;
                            int.TryParse(foodIssueSeries.Value.Trim(), out sourceDocumentKeyNum);
                            // ParseExact with "yyyyMMdd" needs exactly eight digits in that order.
                            // An empty or differently formatted value throws FormatException,
                            // which leaves the handler before any series field is written.
                            var dayUDSValue = DateTime.ParseExact(docDate.ValueEx.Trim(), "yyyyMMdd", null);
                            // Each call asks for the default series of one document type code
                            // valid on the parsed date. BFEnt and DSerDS both receive the default
                            // for "59". These four fields are the ones the receipt branch of
                            // OnItemPressedAfter later converts to integers.
                            backflushEntrySeies.Value = GetDefSeries("59", dayUDSValue);
                            backflushExitSeies.Value = GetDefSeries("60", dayUDSValue);
                            goodsIssueSeries.Value = GetDefSeries("59", dayUDSValue);
                            foodIssueSeries.Value = GetDefSeries("30", dayUDSValue);
                            break;
                        }
                    case "11111111111":
                        {
                            var docDate = form.DataSources.UserDataSources.Item("DDaDS");
                            var taxDate = form.DataSources.UserDataSources.Item("TDaTDS");
                            var documentMemo = form.DataSources.UserDataSources.Item("DMemDS");
                            var journalMemo = form.DataSources.UserDataSources.Item("JMemDS");
                            var issueExitSeries = form.DataSources.UserDataSources.Item("DSerDS");
                            var jornalEntrySeries = form.DataSources.UserDataSources.Item("jSerDS");
                            // Same parse rule as above. On failure neither DSerDS nor jSerDS
                            // changes. On success DSerDS gets the default for "60" and jSerDS the
                            // default for "30".
                            var dayUDSValue = DateTime.ParseExact(docDate.ValueEx.Trim(), "yyyyMMdd", null);
                            issueExitSeries.Value = GetDefSeries("60", dayUDSValue);
                            jornalEntrySeries.Value = GetDefSeries("30", dayUDSValue);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Returns the return value of DocumentsHelper.GetDefaultSeriesForDocument, turned into
        /// text, for the company from ConnectionHolder.GetCompany(string.Empty). The value the
        /// helper may place in the ref argument series_ret_val is discarded. When specificDateTime
        /// is omitted, null is passed on to the helper.
        /// </summary>
        public string GetDefSeries(string docType, DateTime? specificDateTime = null)
        {
            int series_ret_val = 0;
            int returnedNumber = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(string.Empty), docType, ref series_ret_val, specificDateTime);
            // For example, a helper result of 12 becomes "12". That string is stored straight into
            // a user data source, and OnItemPressedAfter reads it back with Convert.ToInt32.
            return returnedNumber.ToString();
        }
        /// <summary>
        /// Only item "1" is handled. Each DocType branch copies form fields into an action, calls
        /// DoAction, and on success reloads forms and closes this dialog. A DocType with no
        /// matching case does nothing.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var form = itemEvent.CurrentForm;
                var docType = form.DataSources.UserDataSources.Item("DocType");


                // Every branch converts this value with Convert.ToInt32. An empty or non-numeric
                // DocRefs therefore throws FormatException before DoAction runs.
                var sourceDocumentID = form.DataSources.UserDataSources.Item("DocRefs").Value.Trim();

                switch (docType.Value.Trim())
                {
                    case "11111111111":
                        {
                            // Production-based goods issue from a pick order. After success it
                            // reloads both manufacturing and maintenance order forms that the pick
                            // order's lines point to.
                            ICreateGoodsIssueFromPickOrderBasedOnProductionIssue action = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateGoodsIssueFromPickOrderBasedOnProductionIssue);
                            var docDate = form.DataSources.UserDataSources.Item("DDaDS");
                            var taxDate = form.DataSources.UserDataSources.Item("TDaTDS");
                            var documentMemo = form.DataSources.UserDataSources.Item("DMemDS");
                            var journalMemo = form.DataSources.UserDataSources.Item("JMemDS");
                            var journalEntrySeries = form.DataSources.UserDataSources.Item("DSerDS");
                            var goodsExitSeries = form.DataSources.UserDataSources.Item("jSerDS");


                            // These conversions and date parses run before the try block. A bad
                            // number or date throws straight out of the handler instead of
                            // reaching the status bar messages below.
                            action.PickOrderID = Convert.ToInt32(sourceDocumentID.Trim());
                            action.JurnalMemo = journalMemo.Value.Trim();
                            action.DocumentMemo = documentMemo.Value.Trim();
                            // The local names differ from the properties they feed. jSerDS goes to
                            // JurnalEntrySeries and DSerDS to GeExitSeries, the same mapping the
                            // maintenance branch uses and the same fields OnValidateAfter fills
                            // with the "30" and "60" defaults.
                            action.JurnalEntrySeries = Convert.ToInt32(goodsExitSeries.Value.Trim());
                            action.GeExitSeries = Convert.ToInt32(journalEntrySeries.Value.Trim());

                            ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
                            action.DocDate = DateTime.ParseExact(docDate.ValueEx.Trim(), "yyyyMMdd", null);
                            action.TaxDate = DateTime.ParseExact(taxDate.ValueEx.Trim(), "yyyyMMdd", null);

                            // When DoAction returns false, nothing is shown and the dialog stays
                            // open with its values. Only the approval and settlement-account
                            // exceptions are reported on the status bar. Any other exception is
                            // rethrown by the last catch.
                            try
                            {
                                object e;
                                if (action.DoAction(out e))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText
                                    (
                                    Translation.GetTranslatedMessage("DORBEFEN_CreateProductionIssueSucssed")
                                    , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning
                                    );


                                    // The dialog is closed and forms are reloaded only when this
                                    // lookup returns a form. Otherwise the document is still
                                    // created but the dialog stays open.
                                    var parentForm = ConnectionHolder.Application.Forms.Item(GetParentFormUID(form));

                                    if (parentForm != null)
                                    {
                                        try
                                        {
                                            // Freezing stops the parent from redrawing while
                                            // several forms reload. The finally block unfreezes it
                                            // even when opening or refreshing throws.
                                            parentForm.Freeze(true);
                                            FormOpener.OpenDocumentForm(parentForm, action.PickOrderID.ToString(), ObjectTypes.PickOrder);
                                            IPickOrder pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                                            pickOrder.GetByKey(action.PickOrderID.ToString());
                                            // For example, lines with U_BaseType "999000001" and
                                            // base entries 7, 7 and 9 give the distinct entries 7
                                            // and 9. Each of those manufacturing order forms is
                                            // refreshed once. Lines of type "999000004" are
                                            // handled by the next loop as maintenance orders.
                                            foreach (var item in pickOrder.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", item.ToString(), ObjectTypes.ManufacturingOrder);
                                            }
                                            foreach (var item in pickOrder.RequiredItems.Where(p => p.U_BaseType == "999000004").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", item.ToString(), ObjectTypes.MaintenanceOrder);
                                            }
                                            // The pick order form itself is refreshed last, keyed
                                            // by the DocEntry that GetByKey loaded.
                                            FormOpener.FindFormAndRefresh("DORBEFEN_PickOrder", "@DORBEFEN_OPOR", "DocEntry", pickOrder.DocEntry.ToString(), ObjectTypes.PickOrder);
                                        }
                                        finally
                                        {
                                            parentForm.Freeze(false);
                                        }
                                        // The close runs only after the refresh finishes. If
                                        // refreshing throws, the freeze is released, the dialog
                                        // stays open and the exception reaches the general catch.
                                        form.Close();
                                    }
                                }
                            }
                            catch (AprovalProceduresEnabledException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText
                                  (
                                  Translation.GetTranslatedMessage("DORBEFEN_AprovalException") + ex.Message
                                  , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error
                                  );

                            }
                            catch (SettlementAccountEnabledButNotFullyConfiguredException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText
                                  (
                                  ex.Message
                                  , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error
                                  );
                            }
                            catch (Exception ex)
                            {
                                // The new exception carries the same message and keeps the caught
                                // one as InnerException, so its original stack trace is still
                                // reachable.
                                throw new Exception(ex.Message, ex);
                            }
                            break;
                        }
                    case "11111113333":
                        {
                            // Maintenance-based goods issue. The flow matches the production
                            // branch, but afterwards only maintenance order forms ("999000004")
                            // and the pick order form are refreshed. OnValidateAfter has no case
                            // for this DocType, so its series are not refilled when the date
                            // changes.
                            ICreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue doCreateDocument =
                                UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateGoodsIssueFromPickOrderBasedOnMaintenanceIssue);
                            var docDate = form.DataSources.UserDataSources.Item("DDaDS");
                            var taxDate = form.DataSources.UserDataSources.Item("TDaTDS");
                            var documentMemo = form.DataSources.UserDataSources.Item("DMemDS");
                            var journalMemo = form.DataSources.UserDataSources.Item("JMemDS");
                            var goodsExitSeries = form.DataSources.UserDataSources.Item("DSerDS");
                            var journalEntrySeries = form.DataSources.UserDataSources.Item("jSerDS");
                            doCreateDocument.PickOrderID = Convert.ToInt32(sourceDocumentID.Trim());
                            doCreateDocument.JurnalMemo = journalMemo.Value.Trim();
                            doCreateDocument.DocumentMemo = documentMemo.Value.Trim();
                            // Here the local names match their targets: jSerDS feeds
                            // JurnalEntrySeries and DSerDS feeds GeExitSeries.
                            doCreateDocument.JurnalEntrySeries = Convert.ToInt32(journalEntrySeries.Value.Trim());
                            doCreateDocument.GeExitSeries = Convert.ToInt32(goodsExitSeries.Value.Trim());
                            ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.BoBridge);
                            doCreateDocument.DocDate = DateTime.ParseExact(docDate.ValueEx.Trim(), "yyyyMMdd", null);
                            doCreateDocument.TaxDate = DateTime.ParseExact(taxDate.ValueEx.Trim(), "yyyyMMdd", null);

                            try
                            {
                                object res;
                                if (doCreateDocument.DoAction(out res))
                                {
                                    ConnectionHolder.Application.StatusBar.SetText
                                    (
                                    Translation.GetTranslatedMessage("DORBEFEN_CreateProductionIssueSucssed")
                                    , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning
                                    );

                                    var parentForm = ConnectionHolder.Application.Forms.Item(GetParentFormUID(form));
                                    if (parentForm != null)
                                    {
                                        try
                                        {
                                            parentForm.Freeze(true);
                                            FormOpener.OpenDocumentForm(parentForm, doCreateDocument.PickOrderID.ToString(), ObjectTypes.PickOrder);
                                            IPickOrder pickOrder = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickOrder);
                                            pickOrder.GetByKey(doCreateDocument.PickOrderID.ToString());
                                            foreach (var item in pickOrder.RequiredItems.Where(p => p.U_BaseType == "999000004").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", item.ToString(), ObjectTypes.MaintenanceOrder);
                                            }
                                            FormOpener.FindFormAndRefresh("DORBEFEN_PickOrder", "@DORBEFEN_OPOR", "DocEntry", pickOrder.DocEntry.ToString(), ObjectTypes.PickOrder);
                                        }
                                        finally
                                        {
                                            parentForm.Freeze(false);
                                        }
                                        form.Close();
                                    }
                                }
                            }
                            catch (AprovalProceduresEnabledException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText
                                  (
                                  Translation.GetTranslatedMessage("DORBEFEN_AprovalException") + ex.Message
                                  , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error
                                  );

                            }
                            catch (SettlementAccountEnabledButNotFullyConfiguredException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText
                                  (
                                  ex.Message
                                  , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error
                                  );
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(ex.Message, ex);
                            }
                            break;
                        }
                    case "11111112222":
                        {
                            // Goods receipt from a pick receipt. It differs from the issue
                            // branches in three ways. It sets four series, and it has no
                            // settlement-account catch, so that exception falls to the general
                            // catch and is rethrown. Its success message appears after the reload
                            // and close, and it also appears when no parent form is found.
                            ICreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt action = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateGoodsReceiptFromPickReceiptBasedOnProductionReceipt);
                            var docDate = form.DataSources.UserDataSources.Item("DDaDS");
                            var taxDate = form.DataSources.UserDataSources.Item("TDaTDS");
                            var journalMemo = form.DataSources.UserDataSources.Item("JMemDS");
                            var documentMemo = form.DataSources.UserDataSources.Item("DMemDS");
                            var backflashExitIssueSeries = form.DataSources.UserDataSources.Item("BFExt");
                            var backflashEntryIssueSeries = form.DataSources.UserDataSources.Item("BFEnt");
                            var goodsIssueSeries = form.DataSources.UserDataSources.Item("DSerDS");
                            var journalEntrySeries = form.DataSources.UserDataSources.Item("jSerDS");


                            action.PickReceiptID = Convert.ToInt32(sourceDocumentID.Trim());
                            action.DocumentMemo = documentMemo.Value.Trim();
                            action.JurnalMemo = journalMemo.Value.Trim();
                            // jSerDS, DSerDS, BFEnt and BFExt are exactly the four fields
                            // OnValidateAfter refills for this DocType. An empty value in any of
                            // them throws FormatException here, outside the try block.
                            action.JurnalEntrySeries = Convert.ToInt32(journalEntrySeries.Value.Trim());
                            action.GenEntrySeries = Convert.ToInt32(goodsIssueSeries.Value.Trim());
                            action.BackFlushEntrySeries = Convert.ToInt32(backflashEntryIssueSeries.Value.Trim());
                            action.BackFlushExitSeries = Convert.ToInt32(backflashExitIssueSeries.Value.Trim());
                            action.DocDate = DateTime.ParseExact(docDate.ValueEx.Trim(), "yyyyMMdd", null);
                            action.TaxDate = DateTime.ParseExact(taxDate.ValueEx.Trim(), "yyyyMMdd", null);

                            try
                            {
                                object e;
                                if (action.DoAction(out e))
                                {
                                    var parentForm = ConnectionHolder.Application.Forms.Item(GetParentFormUID(form));
                                    if (parentForm != null)
                                    {
                                        IPickReceipt pickReceipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);

                                        try
                                        {
                                            // GetByKey runs inside the try but before Freeze, so
                                            // the finally block calls Freeze(false) even if
                                            // loading fails first.
                                            pickReceipt.GetByKey(action.PickReceiptID.ToString());
                                            parentForm.Freeze(true);
                                            FormOpener.OpenDocumentForm(parentForm, action.PickReceiptID.ToString(), ObjectTypes.PickReceipt);
                                            foreach (var item in pickReceipt.RequiredItems.Where(p => p.U_BaseType == "999000001").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_ManufacOrd", "@DORBEFEN_OMOR", "DocEntry", item.ToString(), ObjectTypes.ManufacturingOrder);
                                            }
                                            foreach (var item in pickReceipt.RequiredItems.Where(p => p.U_BaseType == "999000004").Select(p => p.U_BaseEntry).Distinct())
                                            {
                                                FormOpener.FindFormAndRefresh("DORBEFEN_MainOrd", "@DORBEFEN_OMTR", "DocEntry", item.ToString(), ObjectTypes.MaintenanceOrder);
                                            }
                                            // The receipt's own form is refreshed last, using the
                                            // same DocEntry key as the order forms above.
                                            FormOpener.FindFormAndRefresh("DORBEFEN_PickReceipt", "@DORBEFEN_OPRE", "DocEntry", pickReceipt.DocEntry.ToString(), ObjectTypes.PickReceipt);
                                        }
                                        finally
                                        {
                                            parentForm.Freeze(false);
                                        }
                                        form.Close();
                                    }
                                    ConnectionHolder.Application.StatusBar.SetText
                                    (
                                      Translation.GetTranslatedMessage("DORBEFEN_CreateProductionReceiptSucssed")
                                       , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Warning
                                       );
                                }
                            }
                            catch (AprovalProceduresEnabledException ex)
                            {
                                ConnectionHolder.Application.StatusBar.SetText
                                  (
                                  Translation.GetTranslatedMessage("DORBEFEN_AprovalException") + ex.Message
                                  , SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error
                                  );
                            }
                            catch (Exception ex)
                            {
                                throw new Exception(ex.Message, ex);
                            }
                            break;
                        }
                    case "15":
                        {
                            // The "as" cast yields null if the factory's object does not implement
                            // ICreateDeliveryFromPickOrder. In that case the branch does nothing
                            // and the dialog stays open.
                            var action = UdoFactoryClass.CreateAction(string.Empty, ActionType.CreateDeliveryFromPickOrder) as ICreateDeliveryFromPickOrder;
                            if (action != null)
                            {
                                // This branch reads its own DN-prefixed data sources, which
                                // OnValidateAfter never changes. The memo and series are read
                                // through ValueEx rather than Value.
                                var dodcumentDateUDSValue = form.DataSources.UserDataSources.Item("DNDDaDS");
                                var taxDateUDSValue = form.DataSources.UserDataSources.Item("DNTDaTDS");
                                var documentMemoUDSValue = form.DataSources.UserDataSources.Item("DNDMemDS");
                                var documentSeriesUDSValue = form.DataSources.UserDataSources.Item("DNDSerDS");
                                action.PickOrderID = Convert.ToInt32(sourceDocumentID.Trim());
                                action.DocDate = DateTime.ParseExact(dodcumentDateUDSValue.ValueEx.Trim(), "yyyyMMdd", null);
                                action.TaxDate = DateTime.ParseExact(taxDateUDSValue.ValueEx.Trim(), "yyyyMMdd", null);
                                action.DocumentMemo = documentMemoUDSValue.ValueEx.Trim();
                                action.DocumentSeries = Convert.ToInt32(documentSeriesUDSValue.ValueEx.Trim());
                                object actionResult;
                                // There is no try block here, so any exception from parsing or
                                // DoAction propagates. The boolean result is not checked; the
                                // outcome is read from actionResult as a dictionary of ResultData
                                // keyed by string.
                                action.DoAction(out actionResult);
                                // Only entries whose WasDocumentAdded is false produce an error,
                                // with the key and FailureReason as format arguments. For example,
                                // with two entries where one failed, one error message is shown
                                // and nothing is shown for the other.
                                foreach (var actionResultValue in actionResult as Dictionary<string, ResultData>)
                                {
                                    var data = actionResultValue.Value;
                                    if (!data.WasDocumentAdded)
                                    {
                                        var message = string.Format(Translation.GetTranslatedMessage("DORBEFEN_DELIVERY_NOTE_FAILED"), actionResultValue.Key, actionResultValue.Value.FailureReason);
                                        StatusBarTools.DisplayErrorMessage("DORBEFEN_DELIVERY_NOTE_FAILED", new object[] { actionResultValue.Key, actionResultValue.Value.FailureReason });
                                    }
                                }
                                // The dialog closes whether or not any entry failed.
                                form.Close();
                            }
                            break;
                        }
                }
            }
        }
        /// <summary>
        /// Returns the trimmed BFormUID value. Each success path passes it to
        /// Application.Forms.Item to find the form that should show the created or updated
        /// document.
        /// </summary>
        private string GetParentFormUID(SAPbouiCOM.Form frm) { return frm.DataSources.UserDataSources.Item("BFormUID").Value.Trim(); }

        /// <summary>
        /// Accepts only events whose extended form type is DORBEFEN_DCF, matching the EnableEvent
        /// attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_DCF";
        }
    }
}
