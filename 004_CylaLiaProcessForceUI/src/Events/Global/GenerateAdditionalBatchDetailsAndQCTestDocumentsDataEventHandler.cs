/*
 * Responds to a form record being added for a fixed set of object type codes. After a successful
 * add, it may restore additional batch details and generate QC test documents. It may also refill
 * missing batches and serial numbers. Each of these actions is handed to
 * AEJobManager.ExecuteIfJobIsDisabled under its own job name. GetDocEntry turns the business
 * object's key into a document entry number for the QC generator calls.
 */
using CylaLia.Core.AppEngine.Jobs;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PickReceipt;
using CylaLia.ProcessForce.API.Generators;
using PostSharp.Patterns.Diagnostics;
using System.Linq;
using System.Xml;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    [ApplyFilter(new string[] { "59",
                 "20",
                 "18",
                 "14",
                 "165",
                 "166",
                 "16",
                 "163",
                 "164",
                 "10000071",
                 "1474000005",
                 "310000001",
                 "1474000006",
                 "1474000001" })]
    internal class GenerateAdditionalBatchDetailsAndQCTestDocumentsDataEventHandler : ApplicationDataEvent
    {
        // Same codes as the ApplyFilter attribute; membership gates the batch-details restore and
        // one branch of HandleEvent.
        private static readonly string[] restoreRestoreBatchDetailsDocTypes = new string[]
        {
            "59", "20", "18", "14", "165", "166", "16", "163", "164", "10000071", "1474000005", "310000001", "1474000006", "1474000001"
        };

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing runs for a failed add.
            if (businessObjectInfo.ActionSuccess)
            {
                if (restoreRestoreBatchDetailsDocTypes.Contains(businessObjectInfo.Type))
                    AEJobManager.ExecuteIfJobIsDisabled("", "ProcessForce", "AdditionalBatchDetailsCreatorEB", () => RestoreRestoreBatchDetails(), true);

                // Unlike the restore above, QC generation is attempted for every successful add,
                // whatever the type code.
                CreateAutoQCTestsDocuments(businessObjectInfo);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // True when the type is in the list above or among the QC generator's supported
            // auto-create types.
            return restoreRestoreBatchDetailsDocTypes.Contains(businessObjectInfo.Type) ||
                QCTestDocumentsGenerator.SupportedAutoCreateTestDocumentsTypes.Contains(businessObjectInfo.Type);
        }

        private void RestoreRestoreBatchDetails()
        {
            var result = AdditionalBatchDetailsGenerator.RestoreBatchDetails("");
            // A failed result is registered and displayed rather than thrown.
            if (!result.Success)
                ExceptionHandler.RegisterErrorAndDisplay(result, true);
        }

        private void CreateAutoQCTestsDocuments(PBusinessObjectInfo businessObjectInfo)
        {
            AEJobManager.ExecuteIfJobIsDisabled("", "ProcessForce", "QCTestDocumentsGeneratorJob", () =>
            {
                // The entry is resolved inside the lambda, so it is computed only when the job
                // manager runs the action.
                var doc = GetDocEntry(businessObjectInfo);
                QCTestDocumentsGenerator.GenerateAutoQCTestDocuments("", businessObjectInfo.Type, doc);
            }, true);

            // Only type "59" also gets the refill of missing batches and serial numbers.
            if (businessObjectInfo.Type == "59")
            {
                AEJobManager.ExecuteIfJobIsDisabled("", "ProcessForce", "QCRefillBatchesAndSerialNumbersJob", () =>
                {
                    var doc = GetDocEntry(businessObjectInfo);
                    QCTestDocumentsGenerator.RefillListOfMissingBatchesAndSerialNumbers("", doc);
                }, true);
            }
        }

        // Returns -1 when no entry can be determined, including on any exception.
        private int GetDocEntry(PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var objectKey = businessObjectInfo.ObjectKey;

                if (!string.IsNullOrEmpty(objectKey))
                {
                    var xmlKey = new XmlDocument();
                    xmlKey.LoadXml(objectKey);
                    // Reads the first child's text of the key document's second node; non-numeric
                    // text leaves docEntry at 0, so 0 rather than -1 is returned.
                    int.TryParse(xmlKey.ChildNodes[1].FirstChild.InnerText, out int docEntry);
                    return docEntry;
                }
                else if (businessObjectInfo.Type == "DORBEFEN_PickReceipt")
                {
                    SAPbouiCOM.Form form = null;
                    int result = -1;
                    try
                    {
                        form = businessObjectInfo.CurrentForm;
                        IPickReceipt document = (IPickReceipt)UdoFactoryClass.CreateDocument("", ObjectTypes.PickReceipt);
                        (document as UIUDOBean).LoadFromForm(form);
                        result = document.DocEntry;
                    }
                    catch
                    {
                        // Any failure while loading from the form yields -1.
                        result = -1;
                    }
                    return result;
                }
                return -1;
            }
            catch
            {
                return -1;
            }
        }

    }
}
