/*
 * Supplies the print layout key for NCMR transaction forms by loading the quality NCMR document
 * from the open form and passing its DocEntry as the key, cancelling the event if loading fails.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.NcmrTransaction;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.NcmrTransaction
{
    [ExtremelyVerbose(Verbosity = LogVerbosity.Debug)]
    [EnableEvent("DORBEFEN_NcmrTrans")]
    class NcmrTransactionPrintEventHandler : ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            // Proceeds by default; only a failed load below cancels.
            BubbleEvent = true;
            var UIForm = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);

            INcmrTransaction doc = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_TQualityNCMR);
            try
            {
                doc.LoadFromForm(UIForm);
                // The key is the loaded document's DocEntry as text.
                eventInfo.LayoutKey = doc.DocEntry.ToString();
            }
            catch
            {
                // Any exception from loading or reading DocEntry stops the print.
                BubbleEvent = false;
            }

        }

        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
        }

        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            // Exact, case-sensitive form type match.
            return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_NcmrTrans";
        }
    }
}
