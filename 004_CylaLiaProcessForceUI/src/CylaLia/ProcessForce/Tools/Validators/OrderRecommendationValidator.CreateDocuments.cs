/*
 * Turns MRP order recommendations into SAP Business One documents (purchase orders, manufacturing
 * orders, inventory transfer requests, purchase requests and purchase quotations) and reports, per
 * recommendation row, whether it succeeded. CreateDocuments walks the input list once and keeps a
 * working list of rows that are still pending. When consolidation is switched on for a document
 * kind, matching rows are merged into the current document as extra quantity or extra lines, then
 * dropped from that working list so the loop skips them later. Each document is built inside a DI
 * API transaction that is ended only after the consumed recommendation rows have been updated
 * through the new or the old MRP update routine. Results come back as a map from row number to
 * message, where an empty message marks success, together with out counters and a list of created
 * document keys tagged with a one-letter type code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.Tools.DataRetreivers;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Scheduling;
using SAPbobsCOM;
using CylaLia.Core.Connection;
using System.IO;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Helpers;
using CylaLia.ProcessForce.Tools.DataTransferers.NMRP;
using CylaLia.ProcessForce.API.Interfaces.Utils;
using CylaLia.ProcessForce.API.Tools.Calendar;
using CylaLia.ProcessForce.Tools.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers;


namespace CylaLia.ProcessForce.Tools.Validators
{
    internal partial class OrderRecommendationValidator
    {
        #region create documents
        /// <summary>
        /// Creates one document per pending recommendation whose Create flag is set, choosing the
        /// document kind from OrderType; rows of any other type are counted but produce nothing.
        /// The series and consolidate dictionaries are read with the indexer for every kind that
        /// occurs, so a missing kind raises KeyNotFoundException, which the per-order catch turns
        /// into a full reset. The returned map normally holds the head row of each document with an
        /// empty string on success, or each affected row with its error text on failure.
        /// </summary>
        public static Dictionary<int, string> CreateDocuments(
            List<OrderData> orders,
            out int processedRecommendations,
            Dictionary<OrderRecommendationDocuments,int> series,
            Dictionary<OrderRecommendationDocuments, bool> consolidate,
            out int totalDocumentsCreated,
            out List<OrderRecommendationValidator.CreatedDocument> createdDocuments,
            bool isWorkingInNewMrpMode)
        {
            // The translated text is looked up once and reused as Comments on every DI document
            // and as Remarks on manufacturing orders, so all documents from one run carry the same
            // origin note.
            var mrpOriginComments = Translation.GetTranslatedMessage("DORBEFEN_MrpOriginComments");
            // Keyed by recommendation row number. Dictionary.Add throws on a repeated key, so each
            // row number may be recorded only once per run; a second Add for the same row would
            // land in the per-order catch below.
            var result = new Dictionary<int, string>();
            createdDocuments = new List<CreatedDocument>();
            // Kept for GetNewObjectKey, which after a successful DI Add returns the key of the
            // object just added; the value is read immediately after each Add, before any later
            // document can replace it.
            var cmp = ConnectionHolder.GetCompany();
            processedRecommendations = 0;
            totalDocumentsCreated = 0;
            // Counts pending orders only and stays at -1 until the first one is reached; the outer
            // catch relies on that -1 to avoid indexing orders with a negative value.
            var index = -1;
            // Read once for the whole run; it decides whether documents get a business place and
            // which equality rule groups rows for consolidation.
            var isMultiplePlaceEnabled = AdministrationTools.IsMultipleBusinessPlaceEnabled();
            // newOrders is the working list of rows not yet consumed. Consolidation removes merged
            // rows from it, so the main loop, which still iterates the full orders list, skips
            // them through the Contains check.
            var newOrders = CloneOrders(orders);
            // Collects rows that were merged into the current document so their recommendation
            // data can be updated together with the head row; it is cleared after each update
            // pass.
            var processedOrders = new List<OrderData>();
            var recommendationsToProcessCount = 0;
            // Sizes the progress bar: only rows that are still pending and flagged for creation
            // are counted, before any consolidation has removed anything.
            foreach (var order in orders)
            {
                if (newOrders.Contains(order) && order.Create)
                    recommendationsToProcessCount += 1;
            }
            string message = Translation.GetTranslatedMessage("DORBEFEN_OrdRdnCreatingDoc");
            // The progress bar lives for the whole loop and is disposed when either return
            // statement leaves the using block.
            using (var progressBar = new ProgressBarTool(Core.Connection.ConnectionHolder.Application.StatusBar, recommendationsToProcessCount, message)
            {
                ShowCount = true
            })
                try
                {
                    // The try is the body of the loop itself, so an exception in one order is
                    // caught per order and the loop carries on with the next entry in orders.
                    foreach (var order in orders)
                        try
                        {
                            // The bar moves for every entry in orders, including rows that are
                            // skipped as already merged or not flagged, because the step happens
                            // before those checks.
                            progressBar.MoveForward(1);
                            // A row missing from newOrders was already merged into an earlier
                            // document, so it gets no document of its own and does not advance
                            // index.
                            if (!newOrders.Contains(order)) continue;
                            index++;
                            // Rows with Create unset fall through without a transaction, document
                            // or result entry.
                            if (order.Create)
                            {

                                // A transaction is opened only when none is active, so this call
                                // does not nest a second transaction inside one that is already
                                // open.
                                if (!CylaLia.Core.Connection.ConnectionHolder.InTransaction())
                                    CylaLia.Core.Connection.ConnectionHolder.StartTransaction();

                                // Each branch below builds exactly one document for this head
                                // order, optionally absorbing other matching rows, then records
                                // the outcome for every row it absorbed.
                                if (order.OrderType == OrderType.PurchaseOrder)
                                {
                                    // Counts the lines or merged rows that went into the document;
                                    // in consolidated mode a zero count means nothing was added,
                                    // and the document is omitted with a translated message
                                    // instead of being sent.
                                    var idToProcess = 0;
                                    // Row numbers that share this document's fate: on failure each
                                    // of them receives the same error text in result.
                                    var recommendationsIds = new List<int>();
                                    recommendationsIds.Add(order.RowNo);
                                    // DI API business object for a purchase order; header fields
                                    // are filled first, then lines through the Lines cursor.
                                    SAPbobsCOM.Documents doc = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseOrders);
                                    doc.Series = series[OrderRecommendationDocuments.PurchaseOrder];
                                    doc.CardCode = order.VendorCode;
                                    // Document and tax dates use the company date, while the due
                                    // date comes from the recommendation's due date.
                                    doc.DocDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                                    doc.DocDueDate = order.DueDate;
                                    doc.TaxDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                                    doc.Comments = mrpOriginComments;

                                    // When multiple business places are active the head order's
                                    // place is assigned to the document, and the grouping rules
                                    // further down also compare business places.
                                    if (isMultiplePlaceEnabled)
                                    {
                                        try
                                        {
                                            // A BusinessPlaceId that cannot be converted to an
                                            // integer is ignored, leaving the document's default
                                            // business place in place.
                                            doc.BPL_IDAssignedToInvoice =  Convert.ToInt32(order.BusinessPlaceId);
                                        }
                                        catch { }
                                    }
                                    // A line is written only for a positive quantity; with zero or
                                    // a negative value the first line stays unfilled and
                                    // idToProcess is not increased.
                                    if (order.Quantity > 0)
                                    {
                                        doc.Lines.ItemCode = order.ItemCode;
                                        doc.Lines.Quantity = order.Quantity;
                                        doc.Lines.WarehouseCode = order.WarehouseCode;
                                        doc.Lines.RequiredDate = order.DueDate;
                                        doc.Lines.UnitPrice = order.PriceUnit;
                                        doc.Lines.DiscountPercent = order.Discount;
                                        doc.Lines.Currency = order.CurrencyCode;
                                        doc.Lines.ShipDate = order.DueDate;
                                        // Both an empty value and the text "0" mean no blanket
                                        // agreement. Otherwise the stored number is translated by
                                        // GetBlanketAgreementId, and the line gets AgreementNo
                                        // only when that lookup returns a non-empty value.
                                        if (!string.IsNullOrEmpty(order.BlanketAgreementId) && order.BlanketAgreementId != "0")
                                        {
                                            string id = GetBlanketAgreementId(Convert.ToInt32(order.BlanketAgreementId));
                                            if (!string.IsNullOrEmpty(id))
                                                doc.Lines.AgreementNo = Convert.ToInt32(id);
                                        }
                                        // Unit of measure entry, name and items per unit are
                                        // copied as a set so the line quantity is read in the
                                        // recommendation's unit.
                                        doc.Lines.UoMEntry = order.UnitOfMeasureEntry;
                                        doc.Lines.MeasureUnit = order.UnitOfMeasureName;
                                        doc.Lines.UnitsOfMeasurment = order.ItemsPerUnit;
                                        // User-defined line fields carry the revision code, its
                                        // name and the delivery time from the recommendation onto
                                        // the purchase line.
                                        doc.Lines.UserFields.Fields.Item("U_Revision").Value = order.RevisionCode;
                                        doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = order.GetRevisionName();
                                        doc.Lines.UserFields.Fields.Item("U_DelTime").Value = order.DueTime;
                                        
                                        // Counts the head line so that a consolidated purchase
                                        // order with a positive head quantity is never treated as
                                        // empty.
                                        idToProcess++;
                                        // Lines.Add appends a new empty line and makes it current,
                                        // so the next writes to doc.Lines go to that new line
                                        // rather than overwriting this one.
                                        doc.Lines.Add();
                                    }
                                    // First consolidation step: rows that EqualsForPurchaseOrder
                                    // considers identical to the head add only their quantity to
                                    // the existing first line; other compatible rows get separate
                                    // lines in the second step.
                                    if (consolidate[OrderRecommendationDocuments.PurchaseOrder])
                                    {
                                        // The match runs over the full orders list, not only over
                                        // newOrders.
                                        var otherRecommendations = orders.Where(x => x.EqualsForPurchaseOrder(order)).ToList();
                                        if (otherRecommendations.Count > 0)
                                        {
                                            foreach (var ordersToAdd in otherRecommendations)
                                            {
                                                // The head order itself is skipped so its quantity
                                                // is not counted twice.
                                                if (!ordersToAdd.Equals(order))
                                                {
                                                    recommendationsIds.Add(ordersToAdd.RowNo);
                                                    // Moves the cursor back to the first line before
                                                    // adding quantity. Example: head quantity 10 plus
                                                    // matching rows of 5 and 3 gives a single first line
                                                    // with quantity 18 and three ids in
                                                    // recommendationsIds.
                                                    doc.Lines.SetCurrentLine(0);
                                                    doc.Lines.Quantity += ordersToAdd.Quantity;
                                                    // Removing the merged row from newOrders makes the
                                                    // main loop skip it later; adding it to
                                                    // processedOrders gets its recommendation data
                                                    // updated with this document.
                                                    newOrders.Remove(ordersToAdd);
                                                    processedOrders.Add(ordersToAdd);
                                                    idToProcess++;
                                                }
                                            }
                                        }
                                        // Points the cursor at the last line, which after the
                                        // earlier Lines.Add is the fresh empty line, so the
                                        // separate lines below are written there instead of over
                                        // the first line.
                                        doc.Lines.SetCurrentLine(doc.Lines.Count - 1);
                                        // Second consolidation step: rows that share the
                                        // purchasing criteria get their own lines. With multiple
                                        // business places active the comparison also includes the
                                        // business place.
                                        var others = isMultiplePlaceEnabled ?
                                            orders.Where(x => x.EqualsForPurchasingWithBusinessPlaceID(order)).ToList() :
                                            orders.Where(x => x.EqualsForPurchasingWithoutBusinessPlaceID(order)).ToList();
                                        if (others.Count > 0)
                                        {
                                            foreach (var ordersToAdd in others)
                                            {
                                                // Rows already summed into the first line are
                                                // excluded here so their quantity is not booked a
                                                // second time as a separate line.
                                                if (!ordersToAdd.Equals(order) && !otherRecommendations.Contains(ordersToAdd))
                                                {
                                                    recommendationsIds.Add(ordersToAdd.RowNo);
                                                    // Each extra line copies item, quantity, dates,
                                                    // warehouse, price, discount, currency, agreement,
                                                    // unit of measure and user fields from its own
                                                    // recommendation, not from the head.
                                                    doc.Lines.ItemCode = ordersToAdd.ItemCode;
                                                    doc.Lines.Quantity = ordersToAdd.Quantity;
                                                    doc.Lines.RequiredDate = ordersToAdd.DueDate;
                                                    doc.Lines.WarehouseCode = ordersToAdd.WarehouseCode;
                                                    doc.Lines.UnitPrice = ordersToAdd.PriceUnit;
                                                    doc.Lines.DiscountPercent = ordersToAdd.Discount;
                                                    doc.Lines.Currency = ordersToAdd.CurrencyCode;
                                                    doc.Lines.ShipDate = ordersToAdd.DueDate;
                                                    if (!string.IsNullOrEmpty(ordersToAdd.BlanketAgreementId) && ordersToAdd.BlanketAgreementId != "0")
                                                    {
                                                        string id = GetBlanketAgreementId(Convert.ToInt32(ordersToAdd.BlanketAgreementId));
                                                        if (!string.IsNullOrEmpty(id))
                                                            doc.Lines.AgreementNo = Convert.ToInt32(id);
                                                    }
                                                    doc.Lines.UoMEntry = ordersToAdd.UnitOfMeasureEntry;
                                                    doc.Lines.MeasureUnit = ordersToAdd.UnitOfMeasureName;
                                                    doc.Lines.UnitsOfMeasurment = ordersToAdd.ItemsPerUnit;
                                                    doc.Lines.UserFields.Fields.Item("U_Revision").Value = ordersToAdd.RevisionCode;
                                                    doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = ordersToAdd.GetRevisionName();
                                                    doc.Lines.UserFields.Fields.Item("U_DelTime").Value = ordersToAdd.DueTime;
                                                    // Appends a fresh line so the next matching row
                                                    // writes to a new cursor position.
                                                    doc.Lines.Add();
                                                    newOrders.Remove(ordersToAdd);
                                                    processedOrders.Add(ordersToAdd);
                                                    idToProcess++;
                                                }
                                            }
                                        }
                                    }

                                    // Consolidated purchase orders report failures to every merged
                                    // row, while non-consolidated ones report only the head row.
                                    if (consolidate[OrderRecommendationDocuments.PurchaseOrder])
                                    {
                                        int addedResult = -1;
                                        // With nothing added to the document, Add is not attempted
                                        // and the zero-quantity message is written against all
                                        // gathered ids instead.
                                        if (idToProcess > 0)
                                        {
                                            try
                                            {
                                                // DI Add returns 0 on success and a nonzero error
                                                // code otherwise; an exception is handled separately
                                                // just below.
                                                addedResult = doc.Add();
                                            }
                                            catch (Exception err)
                                            {
                                                // The exception text is written against every row
                                                // that would have been part of this document.
                                                string message1 = err.Message;
                                                foreach (int cur in recommendationsIds)
                                                    result.Add(cur, message1);
                                                ExceptionHandler.RegisterError(err.Message, true, err);
                                                // continue moves straight to the next order,
                                                // bypassing the recommendation update and the
                                                // transaction end at the bottom of this block.
                                                continue;
                                            }
                                            // A nonzero code means DI rejected the document; its
                                            // last error description is copied to every merged
                                            // row, and a detailed error is registered using index
                                            // + 1 and the entry of orders at index.
                                            if (addedResult != 0)
                                            {
                                                string message1 = ConnectionHolder.Company.GetLastErrorDescription();
                                                foreach (int recommendation in recommendationsIds)
                                                    result.Add(recommendation, message1);
                                                ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                            }
                                            else
                                            {
                                                // On success only the head row gets an entry in
                                                // result; the merged rows are reflected in
                                                // processedRecommendations but not in the map.
                                                result.Add(order.RowNo, "");
                                                // Counts every merged row, not just documents.
                                                // Example: a head row plus two merged rows adds 3
                                                // here and 1 to totalDocumentsCreated.
                                                processedRecommendations += recommendationsIds.Count;
                                                totalDocumentsCreated += 1;

                                                var createdDocument = new CreatedDocument();
                                                // The new document key is taken right after the
                                                // successful Add so it refers to this purchase
                                                // order.
                                                createdDocument.DocumentId = cmp.GetNewObjectKey();
                                                // The branch tags its entry with P; the caller
                                                // receives the key together with this code.
                                                createdDocument.DocumentType = "P";
                                                createdDocuments.Add(createdDocument);
                                            }
                                        }
                                        else
                                        {
                                            // Reached only when consolidation is on and neither a
                                            // head line nor any merged row was added to the
                                            // document.
                                            var message1 = Translation.GetTranslatedMessage("DORBEFEN_PurchaseOrderForQuantityZerroWasOmmited");
                                            foreach (int recommendation in recommendationsIds)
                                                result.Add(recommendation, message1);
                                            ExceptionHandler.RegisterError(message1, true);

                                        }
                                    }
                                    else
                                    {
                                        // Without consolidation the document is sent even when
                                        // idToProcess is zero, and only the head row is reported.
                                        int addedResult = -1;
                                        try
                                        {
                                            // Same DI return convention as above: 0 means success,
                                            // any other value is an error code.
                                            addedResult = doc.Add();
                                        }
                                        catch (Exception err)
                                        {
                                            result.Add(order.RowNo, err.Message);
                                            ExceptionHandler.RegisterError(err.Message, true, err);
                                            continue;
                                        }
                                        // The DI error text goes to the head row only, since no
                                        // other rows were absorbed.
                                        if (addedResult != 0)
                                        {
                                            result.Add(order.RowNo, ConnectionHolder.Company.GetLastErrorDescription());
                                            ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                        }
                                        else
                                        {
                                            result.Add(order.RowNo, "");
                                            processedRecommendations += 1;
                                            totalDocumentsCreated += 1;

                                            var createdDocument = new CreatedDocument();
                                            createdDocument.DocumentId = cmp.GetNewObjectKey();
                                            createdDocument.DocumentType = "P";
                                            createdDocuments.Add(createdDocument);
                                        }
                                    }
                                }
                                else if (order.OrderType == OrderType.ManufacturingOrder)
                                {
                                    // For manufacturing orders idToProcess counts only merged
                                    // rows; the head is not counted, so zero means no other row
                                    // was merged.
                                    var idToProcess = 0;
                                    var recommendationsIds = new List<int>();
                                    recommendationsIds.Add(order.RowNo);
                                    // Stays -1 if the try throws before Add runs, although that
                                    // path leaves through continue and never reaches the checks
                                    // below.
                                    int addResult = -1;
                                    // One try covers the BOM lookup, document creation, field
                                    // setup, recalculation, scheduling and Add, so a failure at
                                    // any step is reported the same way.
                                    try
                                    {

                                        // Without a revision code the item's default BOM is used;
                                        // with one, the BOM belonging to that revision is looked
                                        // up.
                                        string BomCode = string.IsNullOrEmpty(order.RevisionCode) ? GetBomDefaultCode(order.ItemCode) : GetBomCode(order.ItemCode, order.RevisionCode);
                                        // Created through the UDO factory rather than the DI
                                        // GetBusinessObject call; if the result is not an
                                        // IManufacturingOrder the cast yields null and the first
                                        // property write throws into the catch below.
                                        IManufacturingOrder mo =
                                       UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pf_ManufacturingOrder) as IManufacturingOrder;
                                        // The quantity starts from the head order and grows
                                        // further down if consolidation merges other rows.
                                        mo.U_BOMCode = BomCode;
                                        mo.Series = series[OrderRecommendationDocuments.ManufacturingOrder];
                                        mo.U_Quantity = order.Quantity;
                                        // New manufacturing orders are always created in Planned
                                        // status.
                                        mo.U_Status = CylaLia.ProcessForce.API.Enumerators.ManufacturingOrderStatus.Planned;
                                        // DueTime is a string converted to a DateTime using the
                                        // date and time formatting settings read from the UI
                                        // connection.
                                        mo.U_RequiredTime = DateAndTimeConversionsToolClass.ConvertTimeStringToDateTimeObject(order.DueTime, DateTimeFormattingSapSettings.InitializeFromUIConnection());
                                        mo.U_RequiredDate = order.DueDate;
                                        // The planned start date comes from the recommendation's
                                        // release date, while the required date comes from its due
                                        // date.
                                        mo.U_PlannedStartDate = order.ReleaseDate;
                                        mo.U_Warehouse = order.WarehouseCode;
                                        (mo as CylaLia.ProcessForce.API.Documents.ManufacturingOrder.ManufacturingOrder).ProductionOrderOriginType = BoProductionOrderOriginEnum.bopooMRP;
                                        // Scheduling method is fixed to forward scheduling from
                                        // the planned start date.
                                        mo.U_SchedulingMtd = PF_MORSchedulingMthd.Forward;
                                        mo.U_Classification = order.Classification;
                                        mo.U_Remarks = mrpOriginComments;
                                        // All quantity merging happens before recalculation and
                                        // scheduling, so both operate on the final summed
                                        // quantity.
                                        if (consolidate[OrderRecommendationDocuments.ManufacturingOrder])
                                        {
                                            // Rows equal for manufacturing purposes are merged
                                            // into this one order, and the match covers the full
                                            // orders list.
                                            var ordersToProcess = orders.Where(x => x.EqualsForManufacturingOrder(order)).ToList();
                                            if (ordersToProcess.Count > 0)
                                            {
                                                foreach (var ordersToAdd in ordersToProcess)
                                                {
                                                    if (!ordersToAdd.Equals(order))
                                                    {
                                                        recommendationsIds.Add(ordersToAdd.RowNo);
                                                        // Both the document and the head order object grow
                                                        // by the merged quantity. Example: head 20 plus rows
                                                        // of 5 and 15 gives U_Quantity 40 and order.Quantity
                                                        // 40. Because order is a shared object, later code
                                                        // and the update step see the larger value.
                                                        mo.U_Quantity += ordersToAdd.Quantity;
                                                        order.Quantity += ordersToAdd.Quantity;
                                                        // Merged rows leave newOrders so they are not
                                                        // created again, but unlike the other branches they
                                                        // are not added to processedOrders, so only the head
                                                        // row goes through the update step below.
                                                        newOrders.Remove(ordersToAdd);
                                                        idToProcess++;
                                                    }
                                                }
                                            }
                                        }
                                        // Formula recalculation runs only when the order reports
                                        // that it is needed.
                                        if (((IExtendedUDO)mo).RecalcRequired())
                                            ((IExtendedUDO)mo).RecalcFormulasNew();
                                        // Scheduling happens after the quantity and dates are
                                        // final and before Add, so the stored order already
                                        // carries its schedule.
                                        new ScheduleManager().Schedule(mo, true, true);
                                        // UDO Add also returns a result code, which the branches
                                        // below read with the same 0-means-success convention.
                                        addResult = mo.Add();
                                    }
                                    catch (Exception err)
                                    {
                                        // In consolidated mode every merged row receives the
                                        // exception text; otherwise only the head row does. Either
                                        // way continue then bypasses the update and transaction
                                        // end.
                                        if (consolidate[OrderRecommendationDocuments.ManufacturingOrder])
                                        {
                                            string message1 = err.Message;
                                            foreach (int recommendation in recommendationsIds)
                                                result.Add(recommendation, message1);
                                            ExceptionHandler.RegisterError(err.Message, true, err);
                                        }
                                        else
                                        {
                                            result.Add(order.RowNo, err.Message);
                                            ExceptionHandler.RegisterError(err.Message, true, err);
                                        }
                                        continue;
                                    }
                                    // The consolidated reporting splits on idToProcess only to
                                    // choose how the error is registered: with merged rows it uses
                                    // GetErrorDetails, without them the plain DI message.
                                    if (consolidate[OrderRecommendationDocuments.ManufacturingOrder])
                                    {
                                        if (idToProcess > 0)
                                        {
                                            if (addResult != 0)
                                            {
                                                // The DI error text is copied to the head and every
                                                // merged row.
                                                var message1 = ConnectionHolder.Company.GetLastErrorDescription();
                                                foreach (int recommendation in recommendationsIds)
                                                    result.Add(recommendation, message1);
                                                ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                            }
                                            else
                                            {
                                                result.Add(order.RowNo, "");
                                                // Counts the head plus all merged rows. Example: two
                                                // merged rows add 3 here and 1 to
                                                // totalDocumentsCreated.
                                                processedRecommendations += recommendationsIds.Count;
                                                totalDocumentsCreated += 1;

                                                var createdDocument = new CreatedDocument();
                                                // The key comes from GetLastManufacturingOrderId
                                                // rather than GetNewObjectKey, because this document
                                                // was added through the UDO object, not through a DI
                                                // business object.
                                                createdDocument.DocumentId = GetLastManufacturingOrderId();
                                                // Manufacturing order entries are tagged with W.
                                                createdDocument.DocumentType = "W";
                                                createdDocuments.Add(createdDocument);
                                            }
                                        }
                                        else
                                        {
                                            // Consolidation was on but nothing matched, so
                                            // recommendationsIds holds only the head row and the
                                            // outcome is reported for it alone.
                                            if (addResult != 0)
                                            {
                                                var message1 = ConnectionHolder.Company.GetLastErrorDescription();
                                                foreach (int recommendation in recommendationsIds)
                                                    result.Add(recommendation, message1);
                                                ExceptionHandler.RegisterError(message1, true);
                                            }
                                            else
                                            {
                                                result.Add(order.RowNo, "");
                                                processedRecommendations += recommendationsIds.Count;
                                                totalDocumentsCreated += 1;

                                                var createdDocument = new CreatedDocument();
                                                createdDocument.DocumentId = GetLastManufacturingOrderId();
                                                createdDocument.DocumentType = "W";
                                                createdDocuments.Add(createdDocument);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-consolidated manufacturing order: the outcome
                                        // concerns the head row only.
                                        if (addResult != 0)
                                        {
                                            result.Add(order.RowNo, ConnectionHolder.Company.GetLastErrorDescription());
                                            ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                        }
                                        else
                                        {
                                            result.Add(order.RowNo, "");
                                            processedRecommendations += 1;
                                            totalDocumentsCreated += 1;

                                            var createdDocument = new CreatedDocument();
                                            createdDocument.DocumentId = GetLastManufacturingOrderId();
                                            createdDocument.DocumentType = "W";
                                            createdDocuments.Add(createdDocument);
                                        }
                                    }
                                }
                                else if (order.OrderType == OrderType.InventoryTransferRequest)
                                {
                                    // Unlike the other branches, recommendationsIds starts empty
                                    // here; row numbers are added as lines are built, including
                                    // the head row when it is part of a group or the single line.
                                    int idToProcess = 0;
                                    List<int> recommendationsIds = new List<int>();
                                    // DI exposes inventory transfer requests through the
                                    // StockTransfer interface, hence the cast after
                                    // GetBusinessObject.
                                    SAPbobsCOM.StockTransfer doc = ((SAPbobsCOM.StockTransfer)ConnectionHolder.GetCompany().GetBusinessObject(SAPbobsCOM.BoObjectTypes.oInventoryTransferRequest));
                                    doc.Series = series[OrderRecommendationDocuments.InventoryTransferRequest];
                                    // The head row's VendorCode becomes the document's CardCode.
                                    doc.CardCode = order.VendorCode;
                                    doc.DocDate = ConnectionHolder.GetCompanyDate();
                                    doc.DueDate = order.DueDate;
                                    // Header warehouses come from the head row; each line also
                                    // sets its own source and target warehouse.
                                    doc.FromWarehouse = order.FromWarehouseCode;
                                    doc.ToWarehouse = order.WarehouseCode;
                                    doc.Comments = mrpOriginComments;

                                    // In consolidated mode the document's lines come only from the
                                    // grouping below; the head row contributes only if
                                    // EqualsForInventoryTransferRequest matches it.
                                    if (consolidate[OrderRecommendationDocuments.InventoryTransferRequest])
                                    {
                                        // The query is deferred and runs when GroupBy is
                                        // enumerated; it reads the full orders list.
                                        var ordersToProcess = orders.Where(x => x.EqualsForInventoryTransferRequest(order));
                                        // One line per distinct combination of item, source
                                        // warehouse, target warehouse and revision. Example: rows
                                        // for item A from W1 to W2 with quantities 4 and 6, plus
                                        // item B with quantity 2, give two lines, one with 10 and
                                        // one with 2.
                                        foreach (var group in ordersToProcess.GroupBy(x => new { x.ItemCode, x.FromWarehouseCode, x.WarehouseCode, x.RevisionCode }))
                                        {
                                            doc.Lines.ItemCode = group.Key.ItemCode;
                                            // The line quantity is the sum over all rows in the
                                            // group.
                                            doc.Lines.Quantity = group.Sum(x => x.Quantity);
                                            doc.Lines.FromWarehouseCode = group.Key.FromWarehouseCode;
                                            doc.Lines.WarehouseCode = group.Key.WarehouseCode;
                                            doc.Lines.UserFields.Fields.Item("U_Revision").Value = group.Key.RevisionCode;
                                            // Classification always comes from the head order,
                                            // even for lines built from other rows.
                                            doc.Lines.UserFields.Fields.Item("U_Classification").Value = order.Classification;
                                            // A group has no single recommendation to ask, so the
                                            // revision name is looked up from the item and
                                            // revision code.
                                            doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = ItemUtils.GetRevisionName(group.Key.ItemCode, group.Key.RevisionCode);
                                            // Appends a fresh line so the next group writes to a
                                            // new cursor position.
                                            doc.Lines.Add();
                                            idToProcess++;
                                            // Every row of the group is recorded for reporting,
                                            // removed from pending work and queued for the
                                            // recommendation update.
                                            foreach (var row in group)
                                            {
                                                recommendationsIds.Add(row.RowNo);
                                                newOrders.Remove(row);
                                                processedOrders.Add(row);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Non-consolidated: a single line built from the head row
                                        // only.
                                        recommendationsIds.Add(order.RowNo);
                                        idToProcess++;
                                        // The cursor is set to the first line explicitly before
                                        // filling it.
                                        doc.Lines.SetCurrentLine(0);
                                        doc.Lines.ItemCode = order.ItemCode;
                                        doc.Lines.Quantity = order.Quantity;
                                        doc.Lines.FromWarehouseCode = order.FromWarehouseCode;
                                        doc.Lines.WarehouseCode = order.WarehouseCode;
                                        doc.Lines.UserFields.Fields.Item("U_Revision").Value = order.RevisionCode;
                                        doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = order.GetRevisionName();
                                        doc.Lines.UserFields.Fields.Item("U_Classification").Value = order.Classification;

                                        doc.Lines.Add();
                                    }
                                    // Outcome reporting mirrors the purchase order branch:
                                    // consolidated failures go to every grouped row, success is
                                    // recorded against the head row.
                                    if (consolidate[OrderRecommendationDocuments.InventoryTransferRequest])
                                    {
                                        int addedResult = -1;
                                        // Zero means no group was formed, so Add is skipped;
                                        // recommendationsIds is then also empty, and the loop
                                        // below writes nothing to result.
                                        if (idToProcess > 0)
                                        {
                                            try
                                            {
                                                addedResult = doc.Add();
                                            }
                                            catch (Exception err)
                                            {
                                                string message1 = err.Message;
                                                foreach (int cur in recommendationsIds)
                                                    result.Add(cur, message1);
                                                ExceptionHandler.RegisterError(err.Message, true, err);
                                                continue;
                                            }
                                            if (addedResult != 0)
                                            {
                                                string message1 = ConnectionHolder.Company.GetLastErrorDescription();
                                                foreach (int recommendation in recommendationsIds)
                                                    result.Add(recommendation, message1);
                                                ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                            }
                                            else
                                            {
                                                // Success is stored under the head row, while
                                                // processedRecommendations counts every grouped row.
                                                result.Add(order.RowNo, "");
                                                processedRecommendations += recommendationsIds.Count;
                                                totalDocumentsCreated += 1;

                                                var createdDocument = new CreatedDocument();
                                                // GetNewObjectKey is read directly after the
                                                // successful Add, so it belongs to this transfer
                                                // request.
                                                createdDocument.DocumentId = cmp.GetNewObjectKey();
                                                // Inventory transfer request entries are tagged with
                                                // T.
                                                createdDocument.DocumentType = "T";
                                                createdDocuments.Add(createdDocument);
                                            }
                                        }
                                        else
                                        {

                                            // Translated message used when consolidation produced
                                            // no lines for the transfer request.
                                            string message1 = Translation.GetTranslatedMessage("DORBEFEN_InventoryTransferRequestForQuantityZerroWasOmmited");
                                            foreach (int recommendation in recommendationsIds)
                                                result.Add(recommendation, message1);
                                            ExceptionHandler.RegisterError(message1, true);

                                        }
                                    }
                                    else
                                    {
                                        // Non-consolidated transfer request: exactly one line,
                                        // sent unconditionally.
                                        int addedResult = -1;
                                        try
                                        {
                                            addedResult = doc.Add();
                                        }
                                        catch (Exception err)
                                        {

                                            result.Add(order.RowNo, err.Message);
                                            ExceptionHandler.RegisterError(err.Message, true, err);
                                            continue;
                                        }
                                        if (addedResult != 0)
                                        {
                                            // DI rejection text is stored against the head row
                                            // only.
                                            result.Add(order.RowNo, ConnectionHolder.Company.GetLastErrorDescription());
                                            ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                        }
                                        else
                                        {
                                            result.Add(order.RowNo, "");
                                            processedRecommendations += 1;
                                            totalDocumentsCreated += 1;

                                            var createdDocument = new CreatedDocument();
                                            createdDocument.DocumentId = cmp.GetNewObjectKey();
                                            createdDocument.DocumentType = "T";
                                            createdDocuments.Add(createdDocument);

                                        }
                                    }
                                }
                                else if (order.OrderType == OrderType.PurchaseRequest)
                                {
                                    // For purchase requests the head line is always written and
                                    // counted, so idToProcess is at least 1 when the reporting
                                    // below runs.
                                    var idToProcess = 0;
                                    var recommendationsIds = new List<int>();
                                    recommendationsIds.Add(order.RowNo);
                                    // Purchase requests use the DI Documents interface with a
                                    // header requester instead of a business partner card code.
                                    SAPbobsCOM.Documents doc = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseRequest);
                                    doc.Series = series[OrderRecommendationDocuments.PurchaseRequest];
                                    doc.DocDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                                    doc.DocDueDate = order.DueDate;
                                    // RequriedDate and DocDueDate are both set from the
                                    // recommendation's due date.
                                    doc.RequriedDate = order.DueDate;
                                    // The requester is the user name of the current company
                                    // connection.
                                    doc.Requester = ConnectionHolder.GetCompany().UserName;
                                    doc.TaxDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                                    doc.Comments = mrpOriginComments;

                                    if (isMultiplePlaceEnabled)
                                    {
                                        try
                                        {
                                            doc.BPL_IDAssignedToInvoice = Convert.ToInt32(order.BusinessPlaceId);
                                        }
                                        catch { }
                                    }
                                    // The head row's line is filled at the first line position
                                    // before any merging.
                                    doc.Lines.SetCurrentLine(0);
                                    doc.Lines.ItemCode = order.ItemCode;
                                    doc.Lines.Quantity = order.Quantity;
                                    doc.Lines.UnitPrice = order.PriceUnit;
                                    doc.Lines.DiscountPercent = order.Discount;
                                    doc.Lines.Currency = order.CurrencyCode;
                                    doc.Lines.WarehouseCode = order.WarehouseCode;
                                    doc.Lines.RequiredDate = order.DueDate;
                                    // The vendor is set per line, because a purchase request has
                                    // no business partner in its header.
                                    doc.Lines.LineVendor = order.VendorCode;
                                    if (!string.IsNullOrEmpty(order.BlanketAgreementId) && order.BlanketAgreementId != "0")
                                    {
                                        string id = GetBlanketAgreementId(Convert.ToInt32(order.BlanketAgreementId));
                                        if (!string.IsNullOrEmpty(id))
                                            doc.Lines.AgreementNo = Convert.ToInt32(id);
                                    }
                                    doc.Lines.UoMEntry = order.UnitOfMeasureEntry;
                                    doc.Lines.MeasureUnit = order.UnitOfMeasureName;
                                    doc.Lines.UnitsOfMeasurment = order.ItemsPerUnit;
                                    doc.Lines.UserFields.Fields.Item("U_Revision").Value = order.RevisionCode;
                                    doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = order.GetRevisionName();
                                    doc.Lines.UserFields.Fields.Item("U_DelTime").Value = order.DueTime;
                                    // Classification is written as a user field on purchase
                                    // request lines, which the purchase order lines above do not
                                    // carry.
                                    doc.Lines.UserFields.Fields.Item("U_Classification").Value = order.Classification;
                                    doc.Lines.Add();
                                    // Counts the head line.
                                    idToProcess++;

                                    // When consolidation is on, other rows become additional lines
                                    // on this same request.
                                    if (consolidate[OrderRecommendationDocuments.PurchaseRequest])
                                    {
                                        // Without multiple business places every purchase request
                                        // row in orders qualifies regardless of item, vendor or
                                        // warehouse. Example: five purchase request rows produce
                                        // one request with five lines, each keeping its own
                                        // LineVendor.
                                        var others = isMultiplePlaceEnabled ? orders.Where(x => x.EqualsForPurchaseWithBusinessPlaceID(order)).ToList() :
                                         orders.Where(x => x.OrderType == OrderType.PurchaseRequest).ToList();
                                        if (others.Count > 0)
                                        {
                                            foreach (var ordersToAdd in others)
                                            {
                                                if (!ordersToAdd.Equals(order))
                                                {

                                                    recommendationsIds.Add(ordersToAdd.RowNo);
                                                    doc.Lines.ItemCode = ordersToAdd.ItemCode;
                                                    doc.Lines.Quantity = ordersToAdd.Quantity;
                                                    doc.Lines.UnitPrice = ordersToAdd.PriceUnit;
                                                    doc.Lines.DiscountPercent = ordersToAdd.Discount;
                                                    doc.Lines.Currency = ordersToAdd.CurrencyCode;
                                                    doc.Lines.WarehouseCode = ordersToAdd.WarehouseCode;
                                                    doc.Lines.RequiredDate = ordersToAdd.DueDate;
                                                    doc.Lines.LineVendor = ordersToAdd.VendorCode;
                                                    if (!string.IsNullOrEmpty(ordersToAdd.BlanketAgreementId) && ordersToAdd.BlanketAgreementId != "0")
                                                    {
                                                        string id = GetBlanketAgreementId(Convert.ToInt32(ordersToAdd.BlanketAgreementId));
                                                        if (!string.IsNullOrEmpty(id))
                                                            doc.Lines.AgreementNo = Convert.ToInt32(id);
                                                    }
                                                    doc.Lines.UoMEntry = ordersToAdd.UnitOfMeasureEntry;
                                                    doc.Lines.MeasureUnit = ordersToAdd.UnitOfMeasureName;
                                                    doc.Lines.UnitsOfMeasurment = ordersToAdd.ItemsPerUnit;
                                                    doc.Lines.UserFields.Fields.Item("U_Revision").Value = ordersToAdd.RevisionCode;
                                                    doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = ordersToAdd.GetRevisionName();
                                                    doc.Lines.UserFields.Fields.Item("U_DelTime").Value = ordersToAdd.DueTime;
                                                    // The classification on every added line is taken
                                                    // from the head order, not from the merged row.
                                                    doc.Lines.UserFields.Fields.Item("U_Classification").Value = order.Classification;

                                                    // Appends a fresh line so the next merged row gets
                                                    // its own position.
                                                    doc.Lines.Add();
                                                    newOrders.Remove(ordersToAdd);
                                                    processedOrders.Add(ordersToAdd);
                                                    idToProcess++;
                                                }
                                            }
                                        }
                                    }



                                    // Consolidated outcome: failures are reported to every row on
                                    // the request, success only to the head row.
                                    if (consolidate[OrderRecommendationDocuments.PurchaseRequest])
                                    {
                                        int addedResult = -1;
                                        if (idToProcess > 0)
                                        {
                                            try
                                            {
                                                addedResult = doc.Add();
                                            }
                                            catch (Exception err)
                                            {
                                                string message1 = err.Message;
                                                foreach (int cur in recommendationsIds)
                                                    result.Add(cur, message1);
                                                ExceptionHandler.RegisterError(err.Message, true, err);
                                                continue;
                                            }
                                            if (addedResult != 0)
                                            {
                                                string message1 = ConnectionHolder.Company.GetLastErrorDescription();
                                                foreach (int recommendation in recommendationsIds)
                                                    result.Add(recommendation, message1);
                                                ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                            }
                                            else
                                            {
                                                // Success records the head row, and
                                                // processedRecommendations grows by the number of
                                                // rows on the request.
                                                result.Add(order.RowNo, "");
                                                processedRecommendations += recommendationsIds.Count;
                                                totalDocumentsCreated += 1;

                                                var createdDocument = new CreatedDocument();
                                                // Key of the request just added, read before any
                                                // other DI Add can run.
                                                createdDocument.DocumentId = cmp.GetNewObjectKey();
                                                // Purchase request entries are tagged with R.
                                                createdDocument.DocumentType = "R";
                                                createdDocuments.Add(createdDocument);
                                            }
                                        }
                                        else
                                        {

                                            string message1 = Translation.GetTranslatedMessage("DORBEFEN_PurchaseRequestForQuantityZerroWasOmmited");
                                            foreach (int recommendation in recommendationsIds)
                                                result.Add(recommendation, message1);
                                            ExceptionHandler.RegisterError(message1, true);

                                        }
                                    }
                                    else
                                    {
                                        // Non-consolidated purchase request: only the head row is
                                        // involved in the outcome.
                                        int addedResult = -1;
                                        try
                                        {
                                            addedResult = doc.Add();
                                        }
                                        catch (Exception err)
                                        {
                                            result.Add(order.RowNo, err.Message);
                                            ExceptionHandler.RegisterError(err.Message, true, err);
                                            continue;
                                        }
                                        if (addedResult != 0)
                                        {
                                            result.Add(order.RowNo, ConnectionHolder.Company.GetLastErrorDescription());
                                            ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                        }
                                        else
                                        {
                                            result.Add(order.RowNo, "");
                                            processedRecommendations += 1;
                                            totalDocumentsCreated += 1;

                                            var createdDocument = new CreatedDocument();
                                            createdDocument.DocumentId = cmp.GetNewObjectKey();
                                            createdDocument.DocumentType = "R";
                                            createdDocuments.Add(createdDocument);
                                        }
                                    }
                                }
                                else if (order.OrderType == OrderType.PurchaseQuotation)
                                {
                                    // Purchase quotation handling follows the purchase request
                                    // pattern, with the vendor in the header instead of on each
                                    // line.
                                    var idToProcess = 0;
                                    var recommendationsIds = new List<int>();
                                    recommendationsIds.Add(order.RowNo);
                                    // DI Documents object for a purchase quotation.
                                    SAPbobsCOM.Documents doc = ConnectionHolder.Company.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oPurchaseQuotations);
                                    doc.Series = series[OrderRecommendationDocuments.PurchaseQuotation];
                                    doc.CardCode = order.VendorCode;
                                    doc.DocDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                                    doc.DocDueDate = order.DueDate;
                                    doc.RequriedDate = order.DueDate;
                                    doc.TaxDate = CylaLia.Core.Connection.ConnectionHolder.GetCompanyDate();
                                    doc.Comments = mrpOriginComments;

                                    if (isMultiplePlaceEnabled)
                                    {
                                        try
                                        {
                                            doc.BPL_IDAssignedToInvoice = Convert.ToInt32(order.BusinessPlaceId);
                                        }
                                        catch { }
                                    }

                                    // The head row's line is filled at the first line position.
                                    doc.Lines.SetCurrentLine(0);
                                    doc.Lines.ItemCode = order.ItemCode;
                                    doc.Lines.WarehouseCode = order.WarehouseCode;
                                    // Both RequiredQuantity and Quantity are set to the
                                    // recommended quantity on quotation lines.
                                    doc.Lines.RequiredQuantity = order.Quantity;
                                    doc.Lines.Quantity = order.Quantity;
                                    doc.Lines.UnitPrice = order.PriceUnit;
                                    doc.Lines.DiscountPercent = order.Discount;
                                    doc.Lines.Currency = order.CurrencyCode;
                                    doc.Lines.RequiredDate = order.DueDate;
                                    if (!string.IsNullOrEmpty(order.BlanketAgreementId) && order.BlanketAgreementId != "0")
                                    {
                                        string id = GetBlanketAgreementId(Convert.ToInt32(order.BlanketAgreementId));
                                        if (!string.IsNullOrEmpty(id))
                                            doc.Lines.AgreementNo = Convert.ToInt32(id);
                                    }
                                    doc.Lines.UoMEntry = order.UnitOfMeasureEntry;
                                    doc.Lines.MeasureUnit = order.UnitOfMeasureName;
                                    doc.Lines.UnitsOfMeasurment = order.ItemsPerUnit;
                                    doc.Lines.UserFields.Fields.Item("U_Revision").Value = order.RevisionCode;
                                    doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = order.GetRevisionName();
                                    doc.Lines.UserFields.Fields.Item("U_DelTime").Value = order.DueTime;
                                    doc.Lines.UserFields.Fields.Item("U_Classification").Value = order.Classification;
                                    doc.Lines.Add();
                                    idToProcess++;

                                    // When consolidation is on, compatible quotation rows are
                                    // appended as further lines.
                                    if (consolidate[OrderRecommendationDocuments.PurchaseQuotation])
                                    {
                                        // Grouping uses the business-place-aware comparison only
                                        // when multiple business places are active.
                                        var others = isMultiplePlaceEnabled ?
                                            orders.Where(x => x.EqualsForQuotationWithBusinessPlace(order)).ToList() :
                                            orders.Where(x => x.EqualsForQuotationWithoutBusinessPlace(order)).ToList();
                                        if (others.Count > 0)
                                        {
                                            foreach (var ordersToAdd in others)
                                            {
                                                if (!ordersToAdd.Equals(order))
                                                {
                                                    recommendationsIds.Add(ordersToAdd.RowNo);
                                                    doc.Lines.ItemCode = ordersToAdd.ItemCode;
                                                    doc.Lines.WarehouseCode = ordersToAdd.WarehouseCode;
                                                    doc.Lines.RequiredQuantity = ordersToAdd.Quantity;
                                                    doc.Lines.Quantity = ordersToAdd.Quantity;
                                                    doc.Lines.UnitPrice = ordersToAdd.PriceUnit;
                                                    doc.Lines.DiscountPercent = ordersToAdd.Discount;
                                                    doc.Lines.Currency = ordersToAdd.CurrencyCode;
                                                    doc.Lines.RequiredDate = ordersToAdd.DueDate;
                                                    if (!string.IsNullOrEmpty(ordersToAdd.BlanketAgreementId) && ordersToAdd.BlanketAgreementId != "0")
                                                    {
                                                        string id = GetBlanketAgreementId(Convert.ToInt32(ordersToAdd.BlanketAgreementId));
                                                        if (!string.IsNullOrEmpty(id))
                                                            doc.Lines.AgreementNo = Convert.ToInt32(id);
                                                    }
                                                    doc.Lines.UoMEntry = ordersToAdd.UnitOfMeasureEntry;
                                                    doc.Lines.MeasureUnit = ordersToAdd.UnitOfMeasureName;
                                                    doc.Lines.UnitsOfMeasurment = ordersToAdd.ItemsPerUnit;
                                                    doc.Lines.UserFields.Fields.Item("U_Revision").Value = ordersToAdd.RevisionCode;
                                                    doc.Lines.UserFields.Fields.Item("U_RevisionName").Value = ordersToAdd.GetRevisionName();
                                                    doc.Lines.UserFields.Fields.Item("U_DelTime").Value = ordersToAdd.DueTime;
                                                    // As in purchase requests, every extra line inherits
                                                    // the head order's classification.
                                                    doc.Lines.UserFields.Fields.Item("U_Classification").Value = order.Classification;
                                                    doc.Lines.Add();
                                                    newOrders.Remove(ordersToAdd);
                                                    processedOrders.Add(ordersToAdd);
                                                    idToProcess++;
                                                }
                                            }
                                        }
                                    }
                                    // Consolidated quotation outcome: failures go to every row on
                                    // the document, success to the head row.
                                    if (consolidate[OrderRecommendationDocuments.PurchaseQuotation])
                                    {
                                        int addedResult = -1;
                                        if (idToProcess > 0)
                                        {
                                            try
                                            {
                                                addedResult = doc.Add();
                                            }
                                            catch (Exception err)
                                            {
                                                string message1 = err.Message;
                                                foreach (int cur in recommendationsIds)
                                                    result.Add(cur, message1);
                                                ExceptionHandler.RegisterError(err.Message, true, err);
                                                continue;
                                            }
                                            if (addedResult != 0)
                                            {
                                                string message1 = ConnectionHolder.Company.GetLastErrorDescription();
                                                foreach (int recommendation in recommendationsIds)
                                                    result.Add(recommendation, message1);
                                                ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                            }
                                            else
                                            {
                                                // Success is recorded for the head row; the counters
                                                // include every merged row and one document.
                                                result.Add(order.RowNo, "");
                                                processedRecommendations += recommendationsIds.Count;
                                                totalDocumentsCreated += 1;

                                                var createdDocument = new CreatedDocument();
                                                // Key of the quotation just added.
                                                createdDocument.DocumentId = cmp.GetNewObjectKey();
                                                // Purchase quotation entries are tagged with Q.
                                                createdDocument.DocumentType = "Q";
                                                createdDocuments.Add(createdDocument);
                                            }
                                        }
                                        else
                                        {
                                            string message1 = Translation.GetTranslatedMessage("DORBEFEN_PurchaseQuotationForQuantityZerroWasOmmited");
                                            foreach (int recommendation in recommendationsIds)
                                                result.Add(recommendation, message1);

                                            ExceptionHandler.RegisterError(message1, true);
                                        }
                                    }
                                    else
                                    {
                                        // Non-consolidated quotation: sent as built, with only the
                                        // head row reported.
                                        int addedResult = -1;
                                        try
                                        {
                                            addedResult = doc.Add();
                                        }
                                        catch (Exception err)
                                        {
                                            result.Add(order.RowNo, err.Message);
                                            ExceptionHandler.RegisterError(err.Message, true, err);
                                            continue;
                                        }
                                        if (addedResult != 0)
                                        {
                                            result.Add(order.RowNo, ConnectionHolder.Company.GetLastErrorDescription());
                                            ExceptionHandler.RegisterError(GetErrorDetails(index + 1, orders[index], null), true);
                                        }
                                        else
                                        {
                                            result.Add(order.RowNo, "");
                                            processedRecommendations += 1;
                                            totalDocumentsCreated += 1;
                                            var createdDocument = new CreatedDocument();
                                            createdDocument.DocumentId = cmp.GetNewObjectKey();
                                            createdDocument.DocumentType = "Q";
                                            createdDocuments.Add(createdDocument);
                                        }
                                    }
                                }
                                // The head row is queued last, after any rows merged into its
                                // document, so all of them are updated in one pass.
                                processedOrders.Add(order);
                                // Every branch that did not leave through continue reaches this
                                // pass, whether its Add succeeded or failed.
                                foreach (var row in processedOrders)
                                {
                                    // The flag passed by the caller selects which update routine
                                    // records the outcome for each row.
                                    if (isWorkingInNewMrpMode)
                                        UpdateNewMrpRecommendationData(row);
                                    else
                                        UpdateRecommendationData(row);
                                }
                                // Cleared so rows merged for this document are not updated again
                                // with the next document.
                                processedOrders.Clear();
                                // Ending the transaction here commits the document together with
                                // the recommendation updates as one unit.
                                if (CylaLia.Core.Connection.ConnectionHolder.InTransaction())
                                    CylaLia.Core.Connection.ConnectionHolder.EndTransaction();
                            }
                        }
                        catch (Exception err)
                        {
                            // An unexpected exception for any order discards everything gathered
                            // so far in this run: results, created document list and both
                            // counters.
                            result.Clear();
                            createdDocuments.Clear();
                            processedRecommendations = 0;
                            totalDocumentsCreated = 0;
                            // The error is stored under the key -100, which no recommendation row
                            // uses in this method, so the caller can tell a reset apart from
                            // per-row messages. Orders after this one are still processed and
                            // added to the map.
                            result.Add(-100, err.Message);
                            // Only an open transaction is rolled back; documents already committed
                            // for earlier orders stay in the database even though they were
                            // removed from the returned lists.
                            if (CylaLia.Core.Connection.ConnectionHolder.InTransaction())
                                CylaLia.Core.Connection.ConnectionHolder.EndTransaction(string.Empty, BoWfTransOpt.wf_RollBack);
                        }
                    // Normal exit after every order has been visited.
                    return result;
                }
                catch (Exception ex)
                {
                    // Reached only by exceptions raised outside the per-order try; the error
                    // details name the current order only when at least one pending order was
                    // reached, because index is still -1 otherwise.
                    if (index != -1)
                        ExceptionHandler.RegisterErrorAndDisplay(GetErrorDetails(index + 1, orders[index], ex), true, ex);
                    // Returns whatever was collected before the failure, so the caller still gets
                    // partial results.
                    return result;
                }
        }
    }
}
#endregion
