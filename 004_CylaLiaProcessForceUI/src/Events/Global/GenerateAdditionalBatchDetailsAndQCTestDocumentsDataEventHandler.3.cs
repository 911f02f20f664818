/*
 * Reacts after a business object add succeeds. For the listed document types it restores batch
 * details through the job manager. For every handled type it then generates automatic QC test
 * documents, using the new document's DocEntry. HandleEvent accepts types in the local list or in
 * the QC generator's supported list, so the QC step can run for types outside the filter list.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.Tools.HelperClasses;
using System;
using System.Linq;
using System.Xml;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    [ApplyFilter(new string[] { "59", "20", "18", "14", "165", "166", "16", "163", "164", "10000071", "1474000005", "310000001", "1474000006", "1474000001" })]
    internal class GenerateAdditionalBatchDetailsAndQCTestDocumentsDataEventHandler : ApplicationDataEvent
    {
        // This holds the same type codes as the ApplyFilter attribute above.
        private static readonly string[] restoreRestoreBatchDetailsDocTypes = new string[] { "59", "20", "18", "14", "165", "166", "16", "163", "164", "10000071", "1474000005", "310000001", "1474000006", "1474000001" };

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                // The restore is passed as a callback to ExecuteIfJobIsDisabled for the
                // AdditionalBatchDetailsCreatorEB job rather than called directly.
                if (restoreRestoreBatchDetailsDocTypes.Contains(businessObjectInfo.Type))
                    AEJobManager.ExecuteIfJobIsDisabled(string.Empty, "ProcessForce", "AdditionalBatchDetailsCreatorEB", () => { RestoreRestoreBatchDetails(); }, true);
                // This runs for every handled type, not only the batch restore types.
                CreateAutoQCTestsDocuments(businessObjectInfo);
            }
        }
        private void RestoreRestoreBatchDetails()
        {
            Result restoreBatchDetailsResult = AdditionalBatchDetailsGenerator.RestoreBatchDetails(string.Empty);
            // A failed restore result is registered and displayed, and QC generation still runs
            // afterwards.
            if (!restoreBatchDetailsResult.Success)
            {
                ExceptionHandler.RegisterErrorAndDisplay(restoreBatchDetailsResult, true);
            }
        }
        private void CreateAutoQCTestsDocuments(PBusinessObjectInfo businessObjectInfo)
        {
            // When generation from the external application returns true, local auto generation is
            // skipped.
            if (!QCTestDocumentsGenerator.GenerateQCTestDocumentsFromExternalApplication(string.Empty))
            {
                // docEntry can be -1 when the key can't be read, or 0 when its text isn't a
                // number, and it is still passed on.
                int docEntry = GetDocEntry(businessObjectInfo);
                QCTestDocumentsGenerator.GenerateAutoQCTestDocuments(string.Empty, businessObjectInfo.Type, docEntry);
                // Type "59" additionally refills the list of missing batches and serial numbers.
                if (businessObjectInfo.Type == "59")
                    QCTestDocumentsGenerator.RefillListOfMissingBatchesAndSerialNumbers(string.Empty, docEntry);
            }
        }
        private int GetDocEntry(PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                string objectKey = businessObjectInfo.ObjectKey;
                if (!string.IsNullOrEmpty(objectKey))
                {
                    XmlDocument xmlDocument = new XmlDocument();
                    xmlDocument.LoadXml(objectKey);
                    // ObjectKey is XML. The second top-level node's first child holds the entry,
                    // for example "<?xml
                    // ...?><DocumentParams><DocEntry>123</DocEntry></DocumentParams>" gives 123.
                    // Non-numeric text gives 0 through TryParse.
                    int.TryParse(xmlDocument.ChildNodes[1].FirstChild.InnerText, out int result);
                    return result;
                }
                else
                {
                    switch (businessObjectInfo.Type)
                    {
                        // A pick receipt with an empty key gets its DocEntry by loading the UDO
                        // from the open form. Any failure there gives -1.
                        case "DORBEFEN_PickReceipt":
                            {
                                SAPbouiCOM.Form form = null;
                                int docEntry = -1;
                                try
                                {
                                    form = businessObjectInfo.CurrentForm;
                                    API.Documents.PickReceipt.IPickReceipt pickReceipt = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt) as API.Documents.PickReceipt.IPickReceipt;
                                    (pickReceipt as UIUDOBean).LoadFromForm(form);
                                    docEntry = pickReceipt.DocEntry;
                                }
                                catch
                                {
                                    docEntry = -1;
                                }
                                return docEntry;
                            }
                        default:
                            {
                                return -1;
                            }
                    }
                }
            }
            catch
            {
                // Any other error, such as a missing XML node, also gives -1.
                return -1;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return restoreRestoreBatchDetailsDocTypes.Contains(businessObjectInfo.Type) || QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes.Contains(businessObjectInfo.Type);
        }
    }
}
