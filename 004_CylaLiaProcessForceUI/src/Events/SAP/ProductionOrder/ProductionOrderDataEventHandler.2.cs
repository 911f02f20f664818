/*
 * Replaces the production order form with its linked manufacturing order form. Before data loads,
 * a link click flagged in SupportedReportForms is consumed. The production order's DocEntry is
 * then looked up in OWOR, and when a manufacturing order entry exists, the default load is stopped
 * and that document opens instead. After data loads, unless standard production is enabled, the
 * manufacturing order opens from the loaded record and the production order form closes shortly
 * after.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI;
using System;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using System.Xml.Linq;
using CylaLia.Core.DI.Database;
using System.Threading.Tasks;
using System.Threading;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderDataEventHandler : ApplicationDataEvent
    {
        // The client's production order form, as the attribute above names it.
        private const string ProductionOrderFormTypeEx = "65211";

        public ProductionOrderDataEventHandler()
        {
            
        }


        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The flag is cleared before any lookup, so one click redirects at most one load,
                // even if parsing or the query throws.
                if (SupportedReportForms.IsLinkClicked)
                {
                    SupportedReportForms.IsLinkClicked = false;

                    try
                    {
                        if (!string.IsNullOrEmpty(businessObjectInfo.ObjectKey))
                        {
                            // Descendants finds AbsoluteEntry at any depth and First takes the
                            // first match, so a key containing <AbsoluteEntry>42</AbsoluteEntry>
                            // gives 42; a key without that element makes First throw into the
                            // catch below.
                            int prodOrderDocEntry = Convert.ToInt32(XDocument.Parse(businessObjectInfo.ObjectKey).Descendants("AbsoluteEntry").First().Value);
                            var mOdocEntry = GetManufacturingOrderDocEntry(prodOrderDocEntry);
                            // A zero or negative entry leaves the standard production order load
                            // in place.
                            if (mOdocEntry > 0)
                            {
                                SetBubbleEvent(false);
                                FormOpener.OpenDocumentForm(
                                    "DORBEFEN_6",
                                    mOdocEntry.ToString(),
                                    ObjectTypes.AssemblyOrderDoc);
                            }
                        }

                    }
                    catch (System.Exception ex)
                    {
                        // Errors here are registered but not rethrown, so the production order
                        // form still loads normally.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The setting is checked for the current company user's signature; when standard
                // production is on, the production order form stays open as usual.
                if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels(string.Empty, CylaLia.Core.Connection.ConnectionHolder.GetCompany(string.Empty).UserSignature))
                    OpenBOMFORM(businessObjectInfo);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            try
            {
                // Row 0 of the OWOR data source is the loaded production order; trimming makes a
                // whitespace-only value count as empty.
                var mOdocEntry = binfo.CurrentForm.DataSources.DBDataSources.Item("OWOR").GetValue("U_MnfOrdDocEntry", 0).Trim();
                if (!string.IsNullOrEmpty(mOdocEntry))
                {
                    try
                    {
                        FormOpener.OpenDocumentForm(
                            "DORBEFEN_6",
                            mOdocEntry,
                            ObjectTypes.AssemblyOrderDoc);

                    }
                    catch (System.Exception ex)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                    }
                }

                // Bubble suppression and the delayed close both run whether or not a manufacturing
                // order entry was found.
                SetBubbleEvent(false);
                var frm = binfo.CurrentForm;
                // The close runs on a separate task after one second, which lets the current
                // data-load event finish first; any error from Close is swallowed.
                new Task(() =>
                {
                    try
                    {
                        Thread.Sleep(1000);
                        frm.Close();
                    }
                    catch { }

                }).Start();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only the production order form type is handled; data events of every other form
                // are ignored.
                return businessObjectInfo.FormTypeEx == ProductionOrderFormTypeEx;
            }
            catch (Exception)
            {
                throw;
            }
        }


        private int GetManufacturingOrderDocEntry(int prodOrderDocEntry)
        {
            try
            {
                QueryManager qm = new QueryManager();

                qm.SimpleTableName = "OWOR";
                qm.SetSimpleResultFields(
                    "U_MnfOrdDocEntry");

                qm.SetSimpleWhereFields(
                    "DocEntry");

                using (var cts = qm.ExecuteSimpleParameters(string.Empty, prodOrderDocEntry))
                {
                    // A missing production order throws here, and the catch below wraps it as
                    // "Manufacturing Order document entry could not be retrieved: No matching
                    // records have been found."
                    if (cts.RecordCount == 0)
                    {
                        throw new Exception("No matching records have been found.");
                    }
                    return cts.Fields.Item(
                        "U_MnfOrdDocEntry").Value;
                }
            }
            catch (Exception ex)
            {
                throw new Exception(
                        string.Format("Manufacturing Order document entry could not be retrieved: {0}", ex.Message), ex);
            }
        }
    }
}
