/*
 * Reacts after a business document is added through a form, for the document types listed in the
 * filter and array below. Once an add succeeds, matching types ask the job manager to restore
 * additional batch details, and then automatic QC test documents are generated. QC generation is
 * skipped when the external-application check returns true. Otherwise it needs the new document's
 * DocEntry, which GetDocEntry reads from the object key XML or, for pick receipts with no key,
 * from the open form.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Generators;
using System;
using System.Linq;
using System.Xml;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    /// <summary>
    /// The filter codes match the array below; changing one without the other makes the filter and
    /// HandleEvent disagree.
    /// </summary>
    [EnableEvent]
    [ApplyFilter(new string[] { "59", "20", "18", "14", "165", "166", "16", "163", "164", "10000071", "1474000005", "310000001", "1474000006", "1474000001" })]
    internal class GenerateAdditionalBatchDetailsAndQCTestDocumentsDataEventHandler : ApplicationDataEvent
    {
        private static readonly string[] restoreRestoreBatchDetailsDocTypes = new string[] { "59", "20", "18", "14", "165", "166", "16", "163", "164", "10000071", "1474000005", "310000001", "1474000006", "1474000001" };

        // Nothing runs for a failed add, and the batch restore always comes before QC generation.
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                if (restoreRestoreBatchDetailsDocTypes.Contains(businessObjectInfo.Type))
                {
                    // The restore is handed to the job manager under this job name, so whether it
                    // runs depends on the manager, not on this handler.
                    CylaLia.Core.AppEngine.Jobs.AEJobManager.ExecuteIfJobIsDisabled(String.Empty, "ProcessForce", "AdditionalBatchDetailsCreatorEB", () =>
                    {
                        RestoreRestoreBatchDetails();
                    }, true);
                }

                // This runs for every successful add, including types outside the batch details
                // array.
                CreateAutoQCTestsDocuments(businessObjectInfo);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            // The event is handled when either the batch details array or the QC generator's
            // supported types contain the type.
            result =
                restoreRestoreBatchDetailsDocTypes.Contains(businessObjectInfo.Type) ||
                QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes.Contains(businessObjectInfo.Type);
            return result;
        }

        private void RestoreRestoreBatchDetails()
        {
            var result = AdditionalBatchDetailsGenerator.RestoreBatchDetails(string.Empty);
            // Failures are registered and shown to the user, not thrown, so the add itself is not
            // undone.
            if (!result.Success)
                ExceptionHandler.RegisterErrorAndDisplay(result, true);
        }
        private void CreateAutoQCTestsDocuments(CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            if (!QCTestDocumentsGenerator.GenerateQCTestDocumentsFromExternalApplication(String.Empty))
            {
                // This may be -1 when no entry can be read, and it is still passed to the
                // generator.
                int docEntry = GetDocEntry(businessObjectInfo);
                QCTestDocumentsGenerator.GenerateAutoQCTestDocuments(String.Empty, businessObjectInfo.Type, docEntry);
                if (businessObjectInfo.Type == "59")
                {
                    QCTestDocumentsGenerator.RefillListOfMissingBatchesAndSerialNumbers(String.Empty, docEntry);
                }
            }
        }

        // Never throws, and returns -1 when the key cannot be read.
        private int GetDocEntry(PBusinessObjectInfo businessObjectInfo)
        {
            int result = -1;
            try
            {
                var currentObjectKey = businessObjectInfo.ObjectKey;
                if (!string.IsNullOrEmpty(currentObjectKey))
                {
                    var xmlObjKey = new XmlDocument();
                    xmlObjKey.LoadXml(currentObjectKey);
                    // Reads the second top-level node, so with an XML declaration first,
                    // <DocumentParams><DocEntry>42</DocEntry></DocumentParams> gives 42; text that
                    // does not parse leaves 0, not -1.
                    int.TryParse(xmlObjKey.ChildNodes[1].FirstChild.InnerText, out result);
                }
                else
                {
                    switch (businessObjectInfo.Type)
                    {
                        case "DORBEFEN_PickReceipt":
                            {
                                SAPbouiCOM.Form businessObject = null;
                                int docEntry = -1;
                                try
                                {
                                    businessObject = businessObjectInfo.CurrentForm;
                                    // With no object key, the pick receipt is rebuilt from the
                                    // open form to get its DocEntry.
                                    var doc = (IPickReceipt)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PickReceipt);
                                    doc.LoadFromForm(businessObject);
                                    docEntry = doc.DocEntry;
                                }
                                catch { docEntry = -1; }

                                result = docEntry;
                            }
                            break;
                        default:
                            result = -1;
                            break;
                    }
                }
            }
            catch { result = -1; }

            return result;
        }
    }
}
