/*
 * Redirects production order forms to their linked manufacturing order form. Before data loads, if
 * a report link was clicked, it takes the production order entry from the object key XML. It then
 * looks up the linked manufacturing order entry in OWOR and, when one is found, cancels the
 * standard load and opens that form instead. After data loads, unless standard production is
 * enabled, it opens the linked manufacturing order and closes the production order form shortly
 * after. HandleEvent limits all of this to the production order form type.
 */
using PostSharp.Patterns.Diagnostics;
using System;
using System.Linq;
using System.Xml.Linq;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Queries;

namespace CylaLia.ProcessForce.UI.Events.SAP.ProductionOrder
{
    [EnableEvent("65211")]
    class ProductionOrderDataEventHandler : ApplicationDataEvent
    {
        [Log()]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (SupportedReportForms.IsLinkClicked)
            {
                // The flag is cleared before the lookup, so a failed lookup or a later ordinary
                // load is not treated as another link click.
                SupportedReportForms.IsLinkClicked = false;
                try
                {
                    if (!string.IsNullOrEmpty(businessObjectInfo.ObjectKey))
                    {
                        // The object key is XML, and only the first AbsoluteEntry element is read;
                        // if it is absent, First throws and the catch below records the error.
                        int prodOrderDocEntry = Convert.ToInt32(XDocument.Parse(businessObjectInfo.ObjectKey).Descendants("AbsoluteEntry").First().Value);
                        int manOrderDocEntry = GetManufacturingOrderDocEntry(prodOrderDocEntry);
                        // A value of zero or less means no linked manufacturing order, so the
                        // standard production order load goes ahead.
                        if (manOrderDocEntry > 0)
                        {
                            SetBubbleEvent(false);
                            FormOpener.OpenDocumentForm("DORBEFEN_6", manOrderDocEntry.ToString(), CylaLia.ProcessForce.API.Core.ObjectTypes.oManufacturingOrder);
                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
            }
        }

        [Log()]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The redirect is skipped when standard production is enabled for the current user's
            // signature.
            if(!Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels("", ConnectionHolder.GetCompany("").UserSignature))
            {
                OpenBOMFORM(businessObjectInfo);
            }
        }

        [Log()]
        public void OpenBOMFORM(PBusinessObjectInfo binfo)
        {
            // The link is read from row 0 of the OWOR data source and trimmed, so a value of only
            // whitespace counts as empty.
            string strPFDocEntry = binfo.CurrentForm.DataSources.DBDataSources.Item("OWOR").GetValue("U_MnfOrdDocEntry", 0).Trim();
            if (!string.IsNullOrEmpty(strPFDocEntry))
            {
                try
                {
                    FormOpener.OpenDocumentForm("DORBEFEN_6", strPFDocEntry,
                        CylaLia.ProcessForce.API.Core.ObjectTypes.oManufacturingOrder);
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(exception.Message, true, exception);
                }
            }
            // This runs even when no link exists, so the production order form is still closed.
            SetBubbleEvent(false);
            SAPbouiCOM.Form frm = binfo.CurrentForm;
            // The close is deferred by one second on a background task, and any exception it
            // raises is swallowed.
            new System.Threading.Tasks.Task(() =>
            {
                try
                {
                    System.Threading.Thread.Sleep(1000);
                    frm.Close();
                }
                catch
                {
                }
            }).Start();
        }

        [Log()]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == ProductionOrderFormTypeEx;
        }

        private int GetManufacturingOrderDocEntry(int prodOrderDocEntry)
        {
            try
            {
                QueryManager queryManager = new QueryManager();

                queryManager.SimpleTableName = "OWOR";
                queryManager.SetSimpleResultFields("U_MnfOrdDocEntry");
                queryManager.SetSimpleWhereFields("DocEntry");

                using (CTRecordset recordSet = queryManager.ExecuteSimpleParameters("", prodOrderDocEntry))
                {
                    if (recordSet.RecordCount == 0)
                    {
                        // This exception is caught below and rethrown with the retrieval message
                        // as prefix.
                        throw new Exception("No matching records have been found.");
                    }
                    return (int)recordSet.Fields.Item("U_MnfOrdDocEntry").Value;
                }
            }
            catch (Exception e)
            {
                throw new Exception(String.Format("Manufacturing Order document entry could not be retrieved: {0}", e.Message), e);
            }
        }
    }
}
