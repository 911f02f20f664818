/*
 * Redirects production order loads to the linked manufacturing document. Before a load that was
 * started by a report link, it looks up the order's U_MnfOrdDocEntry in OWOR. If the entry is
 * positive, it cancels the load and opens "DORBEFEN_6" instead. After any load, if standard
 * production is disabled for the current user, it opens the linked document and closes the
 * production order form after a short delay. The link flag shared with the report-link handler is
 * consumed here.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Linq;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent(Forms.SBO_ProductionOrder)]
    internal class ProductionOrderDataEventHandler : ApplicationDataEvent
    {
        public ProductionOrderDataEventHandler() : base()
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (SupportedReportForms.IsLinkClicked)
            {
                // The flag is cleared before anything can fail. Only the load that directly
                // follows a link press is redirected.
                SupportedReportForms.IsLinkClicked = false;
                try
                {
                    if (!string.IsNullOrEmpty(businessObjectInfo.ObjectKey))
                    {
                        // The key is XML, and the first AbsoluteEntry element is the order number.
                        // For example, AbsoluteEntry 42 queries OWOR where DocEntry is 42. A
                        // stored value of 17 then opens the manufacturing order with key "17".
                        var AbsEntry = Convert.ToInt32(System.Xml.Linq.XDocument.Parse(businessObjectInfo.ObjectKey).Descendants("AbsoluteEntry").First().Value);
                        var manufacturingOrderDocEntry = GetManufacturingOrderDocEntry(AbsEntry);

                        // A value of zero or less means there is no link, so the standard load
                        // goes ahead.
                        if (manufacturingOrderDocEntry > 0)
                        {
                            SetBubbleEvent(false);
                            FormOpener.OpenDocumentForm(
                                "DORBEFEN_6",
                                manufacturingOrderDocEntry.ToString(),
                                ObjectTypes.Order
                            );
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Parse and lookup failures, including an order with no rows, are registered
                    // here rather than escaping the event.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The same setting check hides the form in ProductionOrderEventHanlder. When the
            // setting is enabled, nothing happens after the load.
            var isEnabled = Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature);
            if (!isEnabled)
            {
                OpenBOMFORM(businessObjectInfo);
                return;
            }
        }


        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            var DBDProdOrd = binfo.CurrentForm.DataSources.DBDataSources.Item("OWOR");
            var UDFManufactory = DBDProdOrd.GetValue("U_MnfOrdDocEntry", 0).Trim();
            // Only an empty value skips opening the linked document. The event is cancelled and
            // the form closed either way.
            if (!string.IsNullOrEmpty(UDFManufactory))
            {
                FormOpener.OpenDocumentForm("DORBEFEN_6", UDFManufactory, ObjectTypes.Order);
            }
            SetBubbleEvent(false);

            var frm = binfo.CurrentForm;
            // The close runs on a task after one second rather than inside the event. Errors from
            // the close are swallowed.
            var t = new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    frm.Close();
                }
                catch
                {
                }
            });
            t.Start();
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == ProductionOrderFormTypeEx;
        }

        /// <summary>
        /// Reads U_MnfOrdDocEntry for one OWOR row, matched on DocEntry.
        /// </summary>
        private int GetManufacturingOrderDocEntry(int prodOrderDocEntry)
        {
            try
            {

                QueryManager queryManager = new QueryManager();
                queryManager.SimpleTableName = "OWOR";
                queryManager.SetSimpleResultFields(new string[] { "U_MnfOrdDocEntry" });
                queryManager.SetSimpleWhereFields(new string[] { "DocEntry" });
                using (var RecordSet = queryManager.ExecuteSimpleParameters("", prodOrderDocEntry))
                {
                    // An order with no rows throws, and the outer catch below rewraps the error
                    // with a prefix that keeps the inner message.
                    if (RecordSet.RecordCount == 0)
                    {
                        throw new Exception("No matching records have been found.");
                    }

                    return RecordSet.Fields.Item("U_MnfOrdDocEntry").Value;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Manufacturing Order document entry could not be retrieved: {ex.Message}", ex);
            }
        }

      
    }
}
