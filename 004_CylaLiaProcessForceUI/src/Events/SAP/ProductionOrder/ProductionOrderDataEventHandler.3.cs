/*
 * Sends the user from the standard production order form to the matching ProcessForce
 * manufacturing order form. Before data loads, if the shared static IsLinkClicked flag is set, the
 * production order's AbsoluteEntry is read from the object key XML and looked up in OWOR to find
 * U_MnfOrdDocEntry. When a positive entry is found, the standard load is cancelled and that
 * document is opened instead. After data loads, unless standard production is enabled, the form's
 * own U_MnfOrdDocEntry opens the manufacturing order and the standard form is closed shortly
 * afterwards.
 */
using System;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.MetaData;
using CylaLia.Core.DI.Queries;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using Task = System.Threading.Tasks.Task;
using CylaLia.ProcessForce.API.Core;
using NLog;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (SupportedReportForms.IsLinkClicked)
                {
                    // The flag is cleared before the lookup, so it redirects only this one load
                    // even if the lookup below throws.
                    SupportedReportForms.IsLinkClicked = false;
                    try
                    {
                        var docKey = businessObjectInfo.ObjectKey;
                        if (!string.IsNullOrEmpty(docKey))
                        {
                            // ObjectKey is XML, and an AbsoluteEntry element of 42 gives
                            // prodDocEntry 42. First() throws if the element is absent, and the
                            // catch below handles it.
                            var prodDocEntry = Convert.ToInt32(XDocument.Parse(docKey).Descendants(XName.Get("AbsoluteEntry")).First().Value);
                            int manufactOrderDocEntry = GetManufacturingOrderDocEntry(prodDocEntry);

                            // Zero or a negative value means there is no linked manufacturing
                            // order, so the standard load goes ahead.
                            if (manufactOrderDocEntry > 0)
                            {
                                base.SetBubbleEvent(false);
                                FormOpener.OpenDocumentForm("DORBEFEN_6", manufactOrderDocEntry.ToString(), ObjectTypes.ProductionOrder);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Errors are registered here rather than rethrown, so the production order
                        // still opens normally.
                        ExceptionHandler.RegisterError(e.Message, true, e);
                    }
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The redirect after loading runs only when the three-level standard production
                // setting for the current user is off.
                if (!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
                {
                    OpenBOMFORM(businessObjectInfo);
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                var U_MnfOrdDocEntry = binfo.CurrentForm.DataSources.DBDataSources.Item("OWOR").GetValue("U_MnfOrdDocEntry", 0).Trim();

                // With an empty field no other form opens, but the standard form is still closed
                // below.
                if (!string.IsNullOrEmpty(U_MnfOrdDocEntry))
                {
                    try
                    {
                        FormOpener.OpenDocumentForm("DORBEFEN_6", U_MnfOrdDocEntry, ObjectTypes.ProductionOrder);
                    }
                    catch (Exception e)
                    {
                        ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }

                }

                SetBubbleEvent(false);
                var frm = binfo.CurrentForm;
                // The close is deferred to a background task after a one-second wait, and any
                // failure from Close is ignored.
                new Task(() =>
                {
                    try
                    {
                        Thread.Sleep(1000);
                        frm.Close();
                    }
                    catch
                    {
                    }

                }).Start();

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx matches ProductionOrderFormTypeEx receive the
                // callbacks above.
                return businessObjectInfo.FormTypeEx == ProductionOrderFormTypeEx;
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        private int GetManufacturingOrderDocEntry(int prodOrderDocEntry)
        {
            try
            {
                QueryManager queryManager;
                queryManager = new QueryManager();
                // This selects U_MnfOrdDocEntry from OWOR, filtered by DocEntry equal to the
                // passed production order entry.
                queryManager.SimpleTableName = "OWOR";
                queryManager.SetSimpleResultFields("U_MnfOrdDocEntry");
                queryManager.SetSimpleWhereFields("DocEntry");

                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters("", prodOrderDocEntry))
                {
                    if (recordSet.RecordCount == 0)
                    {
                        // An unknown DocEntry throws here. The message is then wrapped at the
                        // catch and ends up in OnFormDataLoadBefore's handler.
                        throw new Exception("No matching records have been found.");
                    }

                    return recordSet.Fields.Item("U_MnfOrdDocEntry").Value;
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"Manufacturing Order document entry could not be retrieved: {ex.Message}", ex);
            }
        }
    }
}
