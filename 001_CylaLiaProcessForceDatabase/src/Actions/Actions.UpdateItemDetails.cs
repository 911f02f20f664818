/*
 * Fills in missing revision data on a SQL Server company database through the SAP Business One DI
 * API. First every item-details record is given a default revision, then empty revisions on bills
 * of materials, manufacturing orders and sales-order lines are filled from those defaults. Run
 * calls four XML-based passes in a fixed order. The item-details pass records its choices in
 * addedItemCodes and markedAsActive, and getDefaultRevision reads those before it queries the
 * database. The sales-order pass joins manufacturing orders to revision rows, so it relies on the
 * manufacturing-order pass having run first. Progress goes through the optional pbar field, and
 * COM objects are released in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Setup;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.ProcessForce.API.Documents.ItemDetails;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Enumerators;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.Database.Actions
{
    /// <summary>
    /// Install action that takes no input beyond the current connection. Its private fields carry
    /// state from the item-details pass to the later passes within one Run.
    /// </summary>
    [ExecuteInstallAction(1.646, false)]
    public class UpdateItemDetailsActiveRevisionUpdateMORBOMSalesOrdersAction : SetupCustomAction
    {
        /// <summary>
        /// Item codes that were given the synthesized "code00" revision in stage one of
        /// UpdateItemDetailsXML (or in UpdateItemDetails). getDefaultRevision answers "code00" for
        /// these without querying.
        /// </summary>
        List<string> addedItemCodes = new List<string>();
        /// <summary>
        /// Item code to revision code chosen as default in stage two. Dictionary.Add throws on a
        /// repeated key, so each item code must come up at most once per run.
        /// </summary>
        Dictionary<string, string> markedAsActive = new Dictionary<string, string>();
        /// <summary>
        /// Null when Run got no progress bar. Every progress call in the passes checks it first.
        /// </summary>
        ProgressBarManager pbar;
        /// <summary>
        /// Item-details headers that have no revision rows at all. The left join leaves t1.Code
        /// null for them.
        /// </summary>
        const string ItemDetailsWithouteRevisionQuery = @"select t0.U_ItemCode from [@DORBEFEN_OIDT] t0 left outer join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code
where t1.Code is null";
        /// <summary>
        /// Same filter as above, but also returns the header Code, which the XML pass needs as the
        /// general-service key.
        /// </summary>
        const string ItemDetailsWithouteRevisionQueryXML = @"select t0.Code, t0.U_ItemCode from [@DORBEFEN_OIDT] t0 left outer join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code
where t1.Code is null";
        /// <summary>
        /// Items whose count of default revisions is not exactly one. An item with no revision rows
        /// sums to 0 and is included. An item with two 'Y' rows sums to 2 and is included too.
        /// </summary>
        const string ItemDetailsWithoutActiveRevision = @"select t0.U_ItemCode from [@DORBEFEN_OIDT] t0 left outer join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code 
group by t0.U_ItemCode
having sum( case t1.U_Default when 'Y' then 1 else 0 end) <>1";

        /// <summary>
        /// Grouped by header Code as well, so the XML pass gets the key to load each record. The
        /// having clause matches the non-XML query.
        /// </summary>
        const string ItemDetailsWithoutActiveRevisionXML = @"select t0.Code, t0.U_ItemCode  from [@DORBEFEN_OIDT] t0 left outer join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code 
group by t0.Code,t0.U_ItemCode
having sum( case t1.U_Default when 'Y' then 1 else 0 end) <>1";

        /// <summary>
        /// Manufacturing orders whose status is not 'CL'. Only UpdateManufacturingOrder uses this
        /// query.
        /// </summary>
        const string ManufacturingOrdersQuery = @"select DocEntry,U_Status from [@DORBEFEN_OMOR] where U_Status<>'CL'";

        /// <summary>
        /// Runs the four passes one after another and returns an empty Result on success. Any
        /// exception from a pass propagates to the caller, after the progress bar's text field is
        /// closed.
        /// </summary>
        public override Result Run(ProgressBarManager progressBar = null)
        {
            // On HANA nothing is changed. The T-SQL statements below (bracketed table names,
            // update ... from) are written for SQL Server.
            if(ConnectionHolder.DbType==DatabaseType.HANA)
                return new Result();

            Result result = new Result();
            try
            {
                if (progressBar != null)
                {
                    // Moves the bar back one position from where the caller left it, and keeps the
                    // bar in pbar for the passes to use.
                    var x = progressBar.Posision;
                    pbar = progressBar;
                    pbar.SetValue(x - 1);
                }
                // The order matters. Item details must go first so getDefaultRevision can use
                // addedItemCodes and markedAsActive. Manufacturing orders must precede sales
                // orders, whose query joins on the order's U_Revision.
                UpdateItemDetailsXML();

                UpdateDescriptionOnBOM_XML();
                UpdateDescriptionOnMOR_XML();
                UpdateSalesOrder_XML();


            }
            finally
            {
                // The finally block runs even when a pass throws, so the display field is closed
                // either way.
                if (pbar != null)
                {
                    pbar.CloseDisplayTextField();
                }
            }

            return result;
        }

        /// <summary>
        /// Two stages over the item-details general service. Stage one appends a "code00" default
        /// revision to records with none. Stage two re-queries and marks one revision as default on
        /// records whose default count is not one. Each record is read as XML, edited with LINQ to
        /// XML, and written back. Errors are rethrown, so one failing record stops the whole run.
        /// </summary>
        private void UpdateItemDetailsXML()
        {
            // One general service and one params object serve every row. Only the "Code" property
            // of gdpUpdate is reset per row.
            GeneralService itemService = ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_ItemDetails");
            GeneralDataParams gdpUpdate = (GeneralDataParams)itemService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);

            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                if (pbar != null)
                {
                    pbar.SetValue(0);
                }
                // docCode is read here but not used later in this method.
                recordset.DoQuery(@"select Name  from oudo where Code=N'DORBEFEN_ItemDetails'");
                var docCode = recordset.Fields.Item(0).Value;

                // Each row gives Code (field 0) and U_ItemCode (field 1).
                recordset.DoQuery(ItemDetailsWithouteRevisionQueryXML);
                string text = "Updateing ItemDetails {0} of {1} - Stage one";
                if (pbar != null)
                {
                    pbar.SetText(string.Format(text, 0, recordset.RecordCount));
                }
                double step = 50;
                if (pbar != null)
                {
                    // Rows per progress tick. For example, 500 rows with Max 11 gives floor(500 /
                    // 10) = 50, so the bar advances every 50 rows. If there are fewer rows than
                    // Max - 1, the step is kept at 1, so the bar advances on every row.
                    step = Math.Max(1, Math.Floor((double)recordset.RecordCount / (pbar.Max - 1 == 0 ? 1 : pbar.Max - 1)));
                }
                try
                {
                    for (int i = 0; i < recordset.RecordCount; i++)
                    {
                        if (pbar != null)
                        {
                            if (i % step == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(string.Format(text, i, recordset.RecordCount));
                        }
                        // The header Code is the key for GetByParams.
                        gdpUpdate.SetProperty("Code", recordset.Fields.Item(0).Value);
                        var parentCode = recordset.Fields.Item(1).Value;

                        GeneralData gdRevision = itemService.GetByParams(gdpUpdate);
                        try
                        {
                            string xmlStringRevision = gdRevision.ToXMLString();
                            var xDocRevision = System.Xml.Linq.XDocument.Parse(xmlStringRevision);
                            // First throws InvalidOperationException if the serialized record has
                            // no revision collection element.
                            var matrix1Collection = xDocRevision.Descendants().First(p => p.Name == "DORBEFEN_IDT1Collection");
                            // Recorded before Update. If Update throws, the exception ends the
                            // method anyway.
                            addedItemCodes.Add(recordset.Fields.Item(1).Value);
                            matrix1Collection.Add(
                                new System.Xml.Linq.XElement("DORBEFEN_IDT1",
                                    new System.Xml.Linq.XElement("U_LineNum", "1"),
                                    new System.Xml.Linq.XElement("U_Code", "code00"),
                                    new System.Xml.Linq.XElement("U_Description", "default"),
                                    new System.Xml.Linq.XElement("U_Default", "Y"),
                                    new System.Xml.Linq.XElement("U_Status", "ACT"),
                                    new System.Xml.Linq.XElement("U_ParentItemCode", parentCode)

                                    )
                                );
                            // The edited XML replaces the record's data, and Update writes it back
                            // through the general service.
                            gdRevision.FromXMLString(xDocRevision.ToString());
                            itemService.Update(gdRevision);
                            // Advancing sits inside the try after Update, so the cursor moves only
                            // when the row succeeded. A failure leaves the loop through the
                            // rethrow below.
                            recordset.MoveNext();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(gdRevision);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Wraps the error with the same message and keeps the original as
                    // InnerException.
                    throw new Exception(exception.Message, exception);
                }
                try
                {
                    text = "Updateing ItemDetails {0} of {1} - Stage two";
                    // Re-running the query after stage one means items that just got "code00" (one
                    // 'Y' row, sum 1) are no longer returned.
                    recordset.DoQuery(ItemDetailsWithoutActiveRevisionXML);
                    if (pbar != null)
                    {
                        pbar.SetText(string.Format(text, 0, recordset.RecordCount));
                        pbar.SetValue(0);
                    }
                    step = 50;
                    if (pbar != null)
                    {
                        // For example, 7 rows with Max 1: the divisor falls back to 1, so step =
                        // max(1, 7) = 7 and the bar advances only on row 0.
                        step = Math.Max(1, Math.Floor((double)recordset.RecordCount / (pbar.Max - 1 == 0 ? 1 : pbar.Max - 1)));
                    }
                    else
                    {
                        step = 50;
                    }
                    // The recordset was just refilled by DoQuery. MoveFirst makes sure reading
                    // starts at row 0.
                    recordset.MoveFirst();
                    for (int i = 0; i < recordset.RecordCount; i++)
                    {
                        if (pbar != null)
                        {
                            if (i % step == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(string.Format(text, i, recordset.RecordCount));
                        }
                        gdpUpdate.SetProperty("Code", recordset.Fields.Item(0).Value);
                        var parentCode = recordset.Fields.Item(1).Value;
                        GeneralData gdRevision = itemService.GetByParams(gdpUpdate);
                        try
                        {
                            // Both field values were already copied into gdpUpdate and parentCode,
                            // so moving the cursor now does not affect this row.
                            recordset.MoveNext();
                            string xmlStringRevision = gdRevision.ToXMLString();
                            var xDocRevision = System.Xml.Linq.XDocument.Parse(xmlStringRevision);
                            var matrix1Collection = xDocRevision.Descendants().First(p => p.Name == "DORBEFEN_IDT1Collection");
                            var revisions = matrix1Collection.Elements("DORBEFEN_IDT1");
                            // Choice of the revision to mark as default, in this order: the only
                            // revision if there is one; otherwise the first with status ACT;
                            // otherwise the first not OBS; otherwise the first row. For example,
                            // rows with statuses OBS, HLD, ACT give the third row. Rows OBS, HLD
                            // give the second. Rows OBS, OBS give the first.
                            if (revisions.Count() == 1)
                            {
                                var revision = revisions.First();
                                revision.Element("U_Default").Value = "Y";
                                // Removes any attributes the serialized element carried, so that
                                // only the new text value is written back.
                                revision.Element("U_Default").RemoveAttributes();

                                // The chosen code is stored so later passes can fill revisions
                                // without querying. This throws ArgumentException if parentCode
                                // was already added in this run.
                                markedAsActive.Add(parentCode, revision.Element("U_Code").Value);
                            }
                            else
                            {
                                var activeRevisions = revisions.Where(p => p.Element("U_Status").Value == "ACT");
                                if (activeRevisions.Count() > 0)
                                {
                                    var revision = activeRevisions.First();
                                    revision.Element("U_Default").Value = "Y";
                                    revision.Element("U_Default").RemoveAttributes();
                                    markedAsActive.Add(parentCode, revision.Element("U_Code").Value);
                                }
                                else
                                {
                                    // Any status other than the literal "OBS" counts here,
                                    // including an empty status.
                                    var otherValid = revisions.Where(p => p.Element("U_Status").Value != "OBS");
                                    if (otherValid.Count() > 0)
                                    {
                                        var revision = otherValid.First();
                                        revision.Element("U_Default").Value = "Y";
                                        revision.Element("U_Default").RemoveAttributes();
                                        markedAsActive.Add(parentCode, revision.Element("U_Code").Value);

                                    }
                                    else
                                    {
                                        var revision = revisions.First();
                                        revision.Element("U_Default").Value = "Y";
                                        revision.Element("U_Default").RemoveAttributes();

                                        markedAsActive.Add(parentCode, revision.Element("U_Code").Value);
                                    }
                                }
                            }
                            // Only the chosen revision's U_Default is set to Y. Other rows of the
                            // collection are written back as they were read.
                            gdRevision.FromXMLString(xDocRevision.ToString());
                            itemService.Update(gdRevision);
                        }
                        finally
                        {
                            Memory.ReleaseComObject(gdRevision);
                        }
                    }

                }
                catch (Exception exception)
                {
                    throw new Exception(exception.Message, exception);
                }
            }
            finally
            {
                // Releases the recordset, params and service whether or not a stage threw.
                Memory.ReleaseComObject(recordset);
                Memory.ReleaseComObject(gdpUpdate);
                Memory.ReleaseComObject(itemService);
            }
        }
        /// <summary>
        /// Loads every bill of materials as XML and fills each empty U_Revision, on the header and
        /// on the BOM1, BOM3 and BOM4 row collections, with the default revision of that element's
        /// item. A failed update is registered as an error and the loop moves on to the next BOM.
        /// </summary>
        private void UpdateDescriptionOnBOM_XML()
        {
            string text = "Updateing Bill Of Materials {0} of {1}  ";


            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);

            {
                GeneralDataParams gdpUpdate = null;
                GeneralService billOfMaterialsService = null;
                try
                {
                    // The UDO's Name is used as the XML root element name, so the header's
                    // U_Revision can be found with Element(docCode).
                    recordset.DoQuery(@"select Name  from oudo where Code=N'DORBEFEN_OBOMCode'");
                    var docCode = recordset.Fields.Item(0).Value;

                    // Fields used: 0 = key Code, 1 = header item code, 2 = header revision.
                    recordset.DoQuery(@"Select Code,U_ItemCode,U_Revision from [@DORBEFEN_OBOM]");
                    if (pbar != null)
                    {
                        pbar.SetText(string.Format(text, 0, recordset.RecordCount));
                        pbar.SetValue(0);
                    }

                    double step = 50;
                    if (pbar != null)
                    {
                        // With no BOMs RecordCount is 0, so step = max(1, 0) = 1 and the loop body
                        // never runs.
                        step = Math.Max(1, Math.Floor((double)recordset.RecordCount / (pbar.Max - 1 == 0 ? 1 : pbar.Max - 1)));
                    }

                    billOfMaterialsService = ConnectionHolder.Company.GetCompanyService().GetGeneralService("DORBEFEN_OBOMCode");
                    gdpUpdate = billOfMaterialsService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);

                    for (int i = 0; i < recordset.RecordCount; i++)
                    {
                        if (pbar != null)
                        {
                            if (i % step == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(string.Format(text, i, recordset.RecordCount));
                        }
                        gdpUpdate.SetProperty("Code", recordset.Fields.Item(0).Value);
                        GeneralData gdRevision = billOfMaterialsService.GetByParams(gdpUpdate);
                        try
                        {
                            var xDocBillOfMaterial = System.Xml.Linq.XDocument.Parse(gdRevision.ToXMLString());
                            // Only the header's own revision is checked against the recordset
                            // value. Row revisions are checked on the XML itself.
                            string itemRevision = recordset.Fields.Item(2).Value;
                            if (String.IsNullOrEmpty(itemRevision))
                            {
                                var node = xDocBillOfMaterial.Element(docCode);
                                var ver = node.Element("U_Revision");
                                ver.RemoveAttributes();
                                // If the item has no default revision, getDefaultRevision returns
                                // an empty string and the revision stays empty.
                                ver.Value = getDefaultRevision(recordset.Fields.Item(1).Value);
                            }
                            // Descendants finds rows at any depth, so it does not matter where
                            // each collection sits under the root.
                            var bom1s = xDocBillOfMaterial.Descendants("DORBEFEN_BOM1");
                            foreach (var bom1 in bom1s)
                            {
                                var itemCode = bom1.Element("U_ItemCode").Value;
                                var ver = bom1.Element("U_Revision");

                                if (String.IsNullOrEmpty(ver.Value))
                                {
                                    ver.RemoveAttributes();
                                    ver.Value = getDefaultRevision(itemCode);
                                }
                            }
                            var bom3s = xDocBillOfMaterial.Descendants("DORBEFEN_BOM3");
                            foreach (var bom3 in bom3s)
                            {
                                var itemCode = bom3.Element("U_ItemCode").Value;
                                var ver = bom3.Element("U_Revision");

                                if (String.IsNullOrEmpty(ver.Value))
                                {
                                    ver.Value = getDefaultRevision(itemCode);
                                    ver.RemoveAttributes();
                                }
                            }

                            var bom4s = xDocBillOfMaterial.Descendants("DORBEFEN_BOM4");
                            foreach (var bom4 in bom4s)
                            {
                                var itemCode = bom4.Element("U_ItemCode").Value;
                                var ver = bom4.Element("U_Revision");

                                if (String.IsNullOrEmpty(ver.Value))
                                {
                                    ver.RemoveAttributes();
                                    ver.Value = getDefaultRevision(itemCode);
                                }
                            }
                            gdRevision.FromXMLString(xDocBillOfMaterial.ToString());
                            try
                            {
                                // Update errors are registered with the BOM's item code and its
                                // revision as read from the recordset. They do not stop the pass.
                                billOfMaterialsService.Update(gdRevision);
                            }
                            catch
                            {
                                ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_UPDATE_REVISIONS_BOM", recordset.Fields.Item(1).Value, recordset.Fields.Item(2).Value), true);
                            }
                        }
                        finally
                        {
                            Memory.ReleaseComObject(gdRevision);

                        }
                        // Advancing after the finally block keeps the cursor on this BOM's row
                        // while the error message reads fields 1 and 2.
                        recordset.MoveNext();
                    }
                }
                finally
                {
                    // Released in the reverse role order: params, service, then recordset.
                    Memory.ReleaseComObject(gdpUpdate);
                    Memory.ReleaseComObject(billOfMaterialsService);
                    Memory.ReleaseComObject(recordset);
                }
            }
        }

        /// <summary>
        /// Same fill as the BOM pass, applied to every manufacturing order through its general
        /// service. The header revision and the MOR1, MOR3 and MOR4 rows get the default revision
        /// of their item when empty. Failed updates are registered with the order's DocNum and
        /// skipped.
        /// </summary>
        private void UpdateDescriptionOnMOR_XML()
        {
            GeneralService manufacturingOrderService = null;
            GeneralDataParams gdpUpdate = null;
            // The company service is kept in a variable so it can be released in the finally
            // block.
            CompanyService companyService = ConnectionHolder.Company.GetCompanyService();

            string text = "Updateing Manufacturing Order {0} of {1}";
            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            {
                try
                {
                    recordset.DoQuery(@"select Name  from oudo where Code=N'DORBEFEN_ManufacOrd'");
                    var docCode = recordset.Fields.Item(0).Value;

                    // Fields used: 0 = DocEntry key, 1 = header item code, 2 = header revision, 3
                    // = DocNum for error messages. There is no status filter, so closed orders are
                    // included.
                    recordset.DoQuery(@"Select DocEntry,U_ItemCode,U_Revision ,DocNum from [@DORBEFEN_OMOR]");
                    if (pbar != null)
                    {
                        pbar.SetText(string.Format(text, 0, recordset.RecordCount));
                        pbar.SetValue(0);
                    }

                    double step = 50;
                    if (pbar != null)
                    {
                        step = Math.Max(1, Math.Floor((double)recordset.RecordCount / (pbar.Max - 1 == 0 ? 1 : pbar.Max - 1)));
                    }

                    manufacturingOrderService = companyService.GetGeneralService("DORBEFEN_ManufacOrd");
                    gdpUpdate = manufacturingOrderService.GetDataInterface(GeneralServiceDataInterfaces.gsGeneralDataParams);

                    for (int i = 0; i < recordset.RecordCount; i++)
                    {
                        if (pbar != null)
                        {
                            if (i % step == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(string.Format(text, i, recordset.RecordCount));
                        }
                        // Manufacturing orders are keyed by DocEntry, not Code as in the other two
                        // services.
                        gdpUpdate.SetProperty("DocEntry", recordset.Fields.Item(0).Value);
                        GeneralData gdRevision = manufacturingOrderService.GetByParams(gdpUpdate);
                        try
                        {
                            var xDocManufacturingOrder = System.Xml.Linq.XDocument.Parse(gdRevision.ToXMLString());
                            string itemRevision = recordset.Fields.Item(2).Value;
                            if (String.IsNullOrEmpty(itemRevision))
                            {
                                var node = xDocManufacturingOrder.Element(docCode);
                                var ver = node.Element("U_Revision");
                                // Unlike the row loops, the header element's attributes are left
                                // in place here.
                                ver.Value = getDefaultRevision(recordset.Fields.Item(1).Value);
                            }
                            var mor3 = xDocManufacturingOrder.Descendants("DORBEFEN_MOR3");
                            foreach (var row in mor3)
                            {
                                var itemCode = row.Element("U_ItemCode").Value;
                                var ver = row.Element("U_Revision");

                                if (String.IsNullOrEmpty(ver.Value))
                                {
                                    ver.RemoveAttributes();
                                    ver.Value = getDefaultRevision(itemCode);
                                }
                            }
                            var mor1 = xDocManufacturingOrder.Descendants("DORBEFEN_MOR1");
                            foreach (var row in mor1)
                            {
                                var itemCode = row.Element("U_ItemCode").Value;
                                var ver = row.Element("U_Revision");

                                if (String.IsNullOrEmpty(ver.Value))
                                {
                                    ver.RemoveAttributes();
                                    ver.Value = getDefaultRevision(itemCode);
                                }
                            }
                            var mor4 = xDocManufacturingOrder.Descendants("DORBEFEN_MOR4");
                            foreach (var row in mor4)
                            {
                                var itemCode = row.Element("U_ItemCode").Value;
                                var ver = row.Element("U_Revision");

                                if (String.IsNullOrEmpty(ver.Value))
                                {
                                    ver.RemoveAttributes();
                                    ver.Value = getDefaultRevision(itemCode);
                                }
                            }
                            gdRevision.FromXMLString(xDocManufacturingOrder.ToString());
                            try
                            {
                                manufacturingOrderService.Update(gdRevision);
                            }
                            catch
                            {
                                // DocNum, the number users see, identifies the failed order in the
                                // message.
                                ExceptionHandler.RegisterError(Translation.GetTranslatedMessage("DORBEFEN_UPDATE_REVISIONS_MOR", recordset.Fields.Item(3).Value), true);
                            }
                            // Update failures are caught above, so the cursor still advances for
                            // them. An exception from parsing or FromXMLString skips this line and
                            // leaves the method.
                            recordset.MoveNext();
                        }
                        finally
                        {
                            Memory.ReleaseComObject(gdRevision);

                        }
                    }
                }
                finally
                {
                    // COM objects are released even when a parse error ends the loop.
                    Memory.ReleaseComObject(companyService);
                    Memory.ReleaseComObject(recordset);
                    Memory.ReleaseComObject(manufacturingOrderService);
                    Memory.ReleaseComObject(gdpUpdate);

                }
            }
        }
        /// <summary>
        /// Copies revisions onto sales-order lines. Lines linked to a manufacturing order get that
        /// order's revision and description. The other lines on the same order get their item's
        /// default revision. A final SQL update then fills lines on any sales order whose
        /// U_Revision is still null.
        /// </summary>
        private void UpdateSalesOrder_XML()
        {
            string text = "Updateing Sales Order {0} of {1}  ";
            // Keys of the form "docEntry:lineNum", for example "125:0". A line set from a
            // manufacturing-order link is not overwritten by the default when the same sales order
            // is reloaded for a later link.
            var linkedLines = new HashSet<string>();

            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            {
                // One Documents object is reused. GetByKey reloads it for each link row.
                Documents soDocument = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.oOrders);
                try
                {
                    // One row per manufacturing-order link (MOR6) to a sales-order line. The inner
                    // join to IDT1 keeps only links whose order revision exists as a revision code
                    // for the order's item, and supplies its description.
                    recordset.DoQuery(@"select t1.U_Revision,T0.U_DocEntry,U_LineNo,t2.U_Description from [@DORBEFEN_MOR6] T0 
inner join [@DORBEFEN_OMOR] T1 on t0.doCENTRY=t1.Docentry
inner join [@DORBEFEN_IDT1] T2 on t1.U_ItemCode=t2.U_ParentItemCode and t1.U_Revision=t2.U_Code 
");
                    if (pbar != null)
                    {
                        pbar.SetText(string.Format(text, 0, recordset.RecordCount));
                        pbar.SetValue(0);
                    }

                    double step = 50;
                    if (pbar != null)
                    {
                        step = Math.Max(1, Math.Floor((double)recordset.RecordCount / (pbar.Max - 1 == 0 ? 1 : pbar.Max - 1)));
                    }

                    for (int i = 0; i < recordset.RecordCount; i++)
                    {
                        if (pbar != null)
                        {
                            if (i % step == 0)
                            {
                                pbar.NextPosition();
                            }
                            pbar.SetText(string.Format(text, i, recordset.RecordCount));
                        }
                        var revision = recordset.Fields.Item(0).Value;
                        var docEntry = recordset.Fields.Item(1).Value;
                        var lineNumber = recordset.Fields.Item(2).Value;
                        var returnDescription = recordset.Fields.Item(3).Value;

                        // The return value of GetByKey is not checked.
                        soDocument.GetByKey(docEntry);
                        var salesOrderLines = soDocument.Lines;
                        // Non-matching lines are overwritten too, even if they already hold a
                        // revision, unless an earlier link set them. An order with several MO
                        // links is reloaded and rewritten once per link.
                        for (int lineIndex = 0; lineIndex < salesOrderLines.Count; lineIndex++)
                        {
                            salesOrderLines.SetCurrentLine(lineIndex);
                            // LineNum is the line's own number, which can differ from its index in
                            // Lines. Matching is done on LineNum to agree with U_LineNo.
                            if (salesOrderLines.LineNum == lineNumber)
                            {
                                salesOrderLines.UserFields.Fields.Item("U_Revision").Value = revision;
                                salesOrderLines.UserFields.Fields.Item("U_RevisionName").Value = returnDescription;
                                linkedLines.Add(string.Format("{0}:{1}", docEntry, lineNumber));
                            }
                            else if (!linkedLines.Contains(string.Format("{0}:{1}", docEntry, salesOrderLines.LineNum)))
                            {
                                var description = string.Empty;
                                var defaultRevision = getDefaultRevision(salesOrderLines.ItemCode, out description);

                                salesOrderLines.UserFields.Fields.Item("U_Revision").Value = defaultRevision;
                                salesOrderLines.UserFields.Fields.Item("U_RevisionName").Value = description;
                            }
                        }
                        // A failed update is registered and does not stop the loop.
                        if (soDocument.Update() != 0)
                        {
                            ExceptionHandler.RegisterError(ConnectionHolder.Company.GetLastErrorDescription(), true);
                        }
                        recordset.MoveNext();
                    }

                    // Set-based update on the sales-order line table. Any line still without a
                    // revision gets the code and description of its item's default revision row.
                    // Lines whose item has no 'Y' revision stay null. The write goes straight to
                    // the table through SQL, without the Documents object.
                    recordset.DoQuery(@" update t0 set U_Revision=t1.U_Code,U_RevisionName=t1.U_Description from rdr1 t0 inner join [@DORBEFEN_IDT1] t1 on t0.ItemCode=t1.U_ParentItemCode and T1.U_Default ='Y'where U_revision is null");
                }
                finally
                {
                    // Releases both COM objects even if a sales-order update throws.
                    Memory.ReleaseComObject(recordset);
                    Memory.ReleaseComObject(soDocument);
                }
            }
        }
        /// <summary>
        /// Typed-object version of UpdateItemDetailsXML. It uses the item-details document
        /// interface instead of XML. Only revisions with both a code and a description are
        /// considered in stage two. It fills the same addedItemCodes and markedAsActive state.
        /// </summary>
        private void UpdateItemDetails()
        {
            Recordset recordset = ConnectionHolder.GetCompany(this.Token).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                recordset.DoQuery(ItemDetailsWithouteRevisionQuery);
                for (int iRecord = 0; iRecord < recordset.RecordCount; iRecord++)
                {
                    var itemCode = recordset.Fields.Item(0).Value;
                    // A fresh document object is created for each item and loaded by item code.
                    IItemDetails itemDetails = (IItemDetails)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(this.Token, ObjectTypes.ItemDetails);
                    itemDetails.GetByItemCode(itemCode);
                    // These assignments go to the Revisions object's current row. The description
                    // here is "Default", while the XML pass writes "default".
                    itemDetails.Revisions.U_Code = "code00";
                    itemDetails.Revisions.U_Description = "Default";
                    itemDetails.Revisions.U_Status = RevisionStatus.Active;
                    itemDetails.Revisions.U_Default = YesNoType.Yes;
                    addedItemCodes.Add(itemDetails.U_ItemCode);
                    itemDetails.Update();
                    recordset.MoveNext();
                }


                // Re-queried after stage one, so the items just given "code00" (one default) are
                // left out.
                recordset.DoQuery(ItemDetailsWithoutActiveRevision);
                recordset.MoveFirst();
                for (int iRecord = 0; iRecord < recordset.RecordCount; iRecord++)
                {
                    var itemCode = recordset.Fields.Item(0).Value;
                    IItemDetails itemDetails = (IItemDetails)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(this.Token, ObjectTypes.ItemDetails);
                    itemDetails.GetByItemCode(itemCode);
                    // Rows with an empty code or description are ignored, so they can never become
                    // the default.
                    var validRevisions = itemDetails.Revisions.Where(p => !string.IsNullOrEmpty(p.U_Code) && !string.IsNullOrEmpty(p.U_Description));
                    var cnt = validRevisions.Count();
                    // Same cascade as the XML pass: single valid revision, else first Active, else
                    // first not Obsolete, else first valid.
                    if (cnt == 1)
                    {
                        IItemDetailsRevisions revision = validRevisions.FirstOrDefault(p => !string.IsNullOrEmpty(p.U_Code) && !string.IsNullOrEmpty(p.U_Description));
                        revision.U_Default = YesNoType.Yes;
                        markedAsActive.Add(itemDetails.U_ItemCode, revision.U_Code);
                        itemDetails.Update();
                        recordset.MoveNext();
                    }
                    else
                    {
                        var activeRevisions = validRevisions.Where(p => p.U_Status == RevisionStatus.Active);
                        if (activeRevisions.Count() >= 1)
                        {
                            IItemDetailsRevisions revision = activeRevisions.FirstOrDefault();
                            revision.U_Default = YesNoType.Yes;
                            markedAsActive.Add(itemDetails.U_ItemCode, revision.U_Code);
                            itemDetails.Update();
                            recordset.MoveNext();
                        }
                        else
                        {


                            var otherValid = validRevisions.Where(p => p.U_Status != RevisionStatus.Obsolete);
                            if (otherValid.Count() >= 1)
                            {
                                IItemDetailsRevisions revision = otherValid.FirstOrDefault();
                                revision.U_Default = YesNoType.Yes;
                                markedAsActive.Add(itemDetails.U_ItemCode, revision.U_Code);
                                itemDetails.Update();
                                recordset.MoveNext();
                            }
                            else
                            {
                                // Reached when every valid revision is Obsolete. FirstOrDefault
                                // returns null if there are no valid revisions.
                                IItemDetailsRevisions revision = validRevisions.FirstOrDefault();
                                revision.U_Default = YesNoType.Yes;
                                markedAsActive.Add(itemDetails.U_ItemCode, revision.U_Code);
                                itemDetails.Update();
                                recordset.MoveNext();
                            }

                        }
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }

        /// <summary>
        /// Looks up an item's default revision code in order: "code00" for items given one this
        /// run, then the code marked in stage two (trimmed), then the first 'Y' revision in the
        /// database. Returns an empty string when the item has none.
        /// </summary>
        private string getDefaultRevision(string itemCode)
        {
            // Checked first, because a record may also hold older revisions, and the synthesized
            // one is the one set as default.
            if (addedItemCodes.Contains(itemCode))
                return "code00";
            if (markedAsActive.ContainsKey(itemCode))
                return markedAsActive[itemCode].Trim();
            Recordset rs = ConnectionHolder.GetCompany(this.Token).GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                // Single quotes are doubled so the code fits in the N'...' literal, for example
                // AB'1 becomes AB''1. The database value is returned untrimmed, unlike the cached
                // one.
                rs.DoQuery(string.Format(@"select T1.U_Code from [@DORBEFEN_OIDT] t0 inner join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code where t0.U_ItemCode=N'{0}' and t1.U_Default='Y'", itemCode == null ? null : itemCode.Replace("'", "''")));
                if (rs.RecordCount == 0)
                    return string.Empty;
                return rs.Fields.Item(0).Value;
            }
            finally
            {
                Memory.ReleaseComObject(rs);
            }
        }

        /// <summary>
        /// Same lookup as the one-argument overload, but it also returns the revision's description
        /// for sales-order lines. Items given a revision this run report "default", matching the
        /// description written in stage one.
        /// </summary>
        private string getDefaultRevision(string itemCode, out string description)
        {
            if (addedItemCodes.Contains(itemCode))
            {
                description = "default";
                return "code00";
            }
            if (markedAsActive.ContainsKey(itemCode))
            {
                // The cache holds only the code, so the description is read from the revision row
                // with that code.
                Recordset activeRecordset = ConnectionHolder.GetCompany(this.Token).GetBusinessObject(BoObjectTypes.BoRecordset);
                try
                {
                    activeRecordset.DoQuery(string.Format(@"select T1.U_Code ,T1.U_Description from [@DORBEFEN_OIDT] t0 inner join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code where t0.U_ItemCode=N'{0}' and t1.U_Code=N'{1}'", itemCode == null ? null : itemCode.Replace("'", "''"), markedAsActive[itemCode].Replace("'", "''")));

                    // Assumes the query returns a row for the cached code. RecordCount is not
                    // checked here.
                    description = activeRecordset.Fields.Item(1).Value;
                    return markedAsActive[itemCode].Trim();
                }
                finally
                {
                    Memory.ReleaseComObject(activeRecordset);
                }
            }
            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {

                // Fallback for items not touched this run. It reads the code and description of a
                // 'Y' revision, and the first row wins if there are several.
                recordset.DoQuery(string.Format(@"select T1.U_Code ,t1.U_Description from [@DORBEFEN_OIDT] t0 inner join [@DORBEFEN_IDT1] t1 on t0.Code=t1.Code where t0.U_ItemCode=N'{0}' and t1.U_Default='Y'", itemCode == null ? null : itemCode.Replace("'", "''")));
                if (recordset.RecordCount == 0)
                {
                    description = string.Empty;
                    return string.Empty;
                }
                description = recordset.Fields.Item(1).Value;
                return recordset.Fields.Item(0).Value;
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }

        /// <summary>
        /// Typed-object BOM pass. For each BOM row it loads the document by item code and revision,
        /// fills empty revisions on the header and on item, co-product and scrap rows that have an
        /// item code, and saves only if something changed. Save errors are registered and the loop
        /// continues.
        /// </summary>
        private void UpdateBillOfMaterials()
        {
            Recordset billOfMaterialRecordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                billOfMaterialRecordset.DoQuery(@"Select U_ItemCode,U_Revision from [@DORBEFEN_OBOM]");
                for (int iRecord = 0; iRecord < billOfMaterialRecordset.RecordCount; iRecord++)
                {
                    var itemCode = billOfMaterialRecordset.Fields.Item(0).Value;
                    var itemRevision = billOfMaterialRecordset.Fields.Item(1).Value;
                    bool updateRequired = false;
                    // Both values are already copied out, so the cursor can advance before the
                    // document is loaded.
                    billOfMaterialRecordset.MoveNext();
                    IBillOfMaterial bom = (IBillOfMaterial)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(this.Token, ObjectTypes.BoM);
                    bom.GetByItemCodeAndRevision(itemCode, itemRevision);
                    // The check uses the loaded document. The recordset's revision is only used to
                    // find the BOM.
                    if (String.IsNullOrEmpty(bom.U_Revision))
                    {
                        bom.U_Revision = getDefaultRevision(bom.U_ItemCode);
                        updateRequired = true;
                    }
                    // Rows without an item code are skipped, since there is no item to look up a
                    // default for.
                    var bomItems = bom.Items.Where(p => !String.IsNullOrEmpty(p.U_ItemCode) && String.IsNullOrEmpty(p.U_Revision));
                    foreach (var row in bomItems)
                    {
                        row.U_Revision = getDefaultRevision(row.U_ItemCode);
                        updateRequired = true;
                    }

                    var bomCoProducts = bom.CoProducts.Where(p => !String.IsNullOrEmpty(p.U_ItemCode) && String.IsNullOrEmpty(p.U_Revision));
                    foreach (var row in bomCoProducts)
                    {
                        row.U_Revision = getDefaultRevision(row.U_ItemCode);
                        updateRequired = true;
                    }

                    var bomScraps = bom.Scraps.Where(p => !String.IsNullOrEmpty(p.U_ItemCode) && String.IsNullOrEmpty(p.U_Revision));
                    foreach (var row in bomScraps)
                    {
                        row.U_Revision = getDefaultRevision(row.U_ItemCode);
                        updateRequired = true;
                    }

                    // updateRequired avoids an Update call on BOMs that already had every revision
                    // filled.
                    try
                    {
                        if (updateRequired)
                            bom.Update();
                    }
                    catch (Exception exception)
                    {
                        ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }

                }
            }
            finally
            {
                Memory.ReleaseComObject(billOfMaterialRecordset);
            }
        }
        /// <summary>
        /// Typed-object manufacturing-order pass. It is limited to orders that are not closed
        /// ('CL'). For each order it fills empty header and row revisions from item defaults and
        /// saves when needed. Errors are registered per order.
        /// </summary>
        private void UpdateManufacturingOrder()
        {
            Recordset recordset = ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);
            try
            {
                recordset.DoQuery(ManufacturingOrdersQuery);
                for (int iRecord = 0; iRecord < recordset.RecordCount; iRecord++)
                {
                    // DocEntry is converted to a string before it is passed to GetByKey.
                    var docEntry = recordset.Fields.Item(0).Value.ToString();
                    bool updateRequired = false;
                    IManufacturingOrder mor = (IManufacturingOrder)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(this.Token, ObjectTypes.ManufacturingOrder);
                    mor.GetByKey(docEntry);
                    if (String.IsNullOrEmpty(mor.U_Revision))
                    {
                        mor.U_Revision = getDefaultRevision(mor.U_ItemCode);
                        updateRequired = true;
                    }
                    var morItems = mor.Items.Where(p => !String.IsNullOrEmpty(p.U_ItemCode) && String.IsNullOrEmpty(p.U_Revision));
                    foreach (var row in morItems)
                    {
                        row.U_Revision = getDefaultRevision(row.U_ItemCode);
                        updateRequired = true;
                    }

                    var morCoProducts = mor.Coproducts.Where(p => !String.IsNullOrEmpty(p.U_ItemCode) && String.IsNullOrEmpty(p.U_Revision));
                    foreach (var row in morCoProducts)
                    {
                        row.U_Revision = getDefaultRevision(row.U_ItemCode);
                        updateRequired = true;
                    }

                    var morScraps = mor.Scraps.Where(p => !String.IsNullOrEmpty(p.U_ItemCode) && String.IsNullOrEmpty(p.U_Revision));
                    foreach (var row in morScraps)
                    {
                        row.U_Revision = getDefaultRevision(row.U_ItemCode);
                        updateRequired = true;
                    }

                    try
                    {
                        if (updateRequired)
                            mor.Update();
                    }
                    catch (Exception exception)
                    {
                        ExceptionHandler.RegisterError(exception.Message, true, exception);
                    }
                    // The cursor advances after the catch, so a failed save still moves on to the
                    // next order.
                    recordset.MoveNext();
                }
            }
            finally
            {
                Memory.ReleaseComObject(recordset);
            }
        }


    }
}
