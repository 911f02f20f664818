/*
 * Supplies the layout key used when printing maintenance orders, and defines a data holder for
 * inspection reading values. HandleEvent limits handling to forms of type DORBEFEN_MainOrd. Before
 * the layout key is applied, an empty maintenance order document is created and filled from the
 * open form. Its DocEntry becomes the key, so the layout prints that order. If loading fails, the
 * error is traced and BubbleEvent is set to false so the event does not go on.
 */
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrder
{

    /// <summary>
    /// A plain property bag whose constructor gives every string an empty value rather than null,
    /// so a fresh instance never yields null strings.
    /// </summary>
    internal class InspectionReadingData
    {
        public int DocEntry { get; set; }
        public int ChecklistLineNum { get; set; }
        public string MiCode { get; set; }
        public string AspectPointId { get; set; }
        public string UnitOfMesure { get; set; }
        public string CheckCode { get; set; }
        public string CheckScope { get; set; }
        public API.Documents.PlantMaintenance.Common.CheckpointType CheckpointType { get; set; }
        public API.Enumerators.YesNoType RequiredEntry { get; set; }
        public API.Enumerators.YesNoType FollowUp { get; set; }        
        public API.Documents.PlantMaintenance.Common.FollowUpSource SourceFollowUp { get; set; }
        public string MemoFollowUp { get; set; }
        public string Remarks { get; set; }
        public string TemplateMainOrder { get; set; }
        public API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus MainOrderStatus { get; set; }
        public string MainOrderPriority { get; set; }
        public string InspectionDocumentNumber { get; set; }
        public API.Documents.PlantMaintenance.Common.InspectionReadingStatus InspectionReadingStatus { get; set; }
        public InspectionReadingData()
        {
            DocEntry = 0;
            ChecklistLineNum = 0;
            MiCode = "";
            AspectPointId = "";
            UnitOfMesure = "";
            CheckCode = "";
            CheckScope = "";
            CheckpointType = API.Documents.PlantMaintenance.Common.CheckpointType.None;
            RequiredEntry = API.Enumerators.YesNoType.No;
            FollowUp = API.Enumerators.YesNoType.No;
            SourceFollowUp = API.Documents.PlantMaintenance.Common.FollowUpSource.Inspection;
            MemoFollowUp = "";
            Remarks = "";
            TemplateMainOrder = "";
            // A new instance reports its maintenance order as Cancelled, while
            // InspectionReadingStatus starts as Open below, so code reading MainOrderStatus should
            // not take a fresh instance as an active order.
            MainOrderStatus = API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus.Cancelled;
            MainOrderPriority = "";
            InspectionDocumentNumber = "";
            InspectionReadingStatus = API.Documents.PlantMaintenance.Common.InspectionReadingStatus.Open;
        }
    }
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MainOrd")]
    public class MaintenanceOrderPrintEventHandler : Core.UI.Events.ApplicationLayoutEvent
    {
        [Log]
        public override void OnBeforeLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            try
            {
                // The document is created with an empty key and gets its data only from
                // LoadFromForm; because the cast uses as, a non-order result would be null and
                // would fail inside the inner try, cancelling the event.
                var _Doc = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otMainOrder) as API.Documents.PlantMaintenance.MaintenanceOrder.IMaintenanceOrder;
                // BubbleEvent starts true, so printing goes ahead unless loading the form fails
                // below.
                this.BubbleEvent = true;

                var form = Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);
                try
                {
                    _Doc.LoadFromForm(form);
                    // The key is the order's DocEntry as text, so DocEntry 57 gives "57", which
                    // ties the printed layout to that order.
                    eventInfo.LayoutKey = _Doc.DocEntry.ToString();

                }
                catch (Exception LoadEx)
                {
                    System.Diagnostics.Trace.TraceError(LoadEx.ToString());
                    // Setting BubbleEvent to false stops the event instead of letting it go on
                    // without a key taken from the form.
                    this.BubbleEvent = false;
                }

            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        [Log]
        public override void OnAfterLayoutKeyPressed(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            try
            {

            }
            catch (Exception Ex)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref SAPbouiCOM.LayoutKeyInfo eventInfo)
        {
            // Only forms of type DORBEFEN_MainOrd are handled. This must match the EnableEvent
            // attribute, or the handler will never see the event.
            return Core.Connection.ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_MainOrd";
        }

    }
}
