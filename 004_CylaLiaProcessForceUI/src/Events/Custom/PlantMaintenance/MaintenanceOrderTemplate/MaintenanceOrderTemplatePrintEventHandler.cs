/*
 * Supplies the layout key for printing a maintenance order template form: before the key is
 * needed, it loads the open form into a maintenance order template document and passes that
 * document's DocEntry on as the key, stopping the event if loading fails.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrderTemplate;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaintenanceOrderTemplate
{
    [EnableEvent("DORBEFEN_MainOrdTmp")]
    public class MaintenanceOrderTemplatePrintEventHandler: ApplicationLayoutEvent
    {
        public override void OnBeforeLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                IMaintenanceOrderTemplate form = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.MaintenanceOrderTemplate) as IMaintenanceOrderTemplate;
                // BubbleEvent is set to true before loading, so the event goes on unless the load
                // below fails.
                BubbleEvent = true;
                // The open UI form is found by the UID carried in the event.
                var uiform = ConnectionHolder.Application.Forms.Item(eventInfo.FormUID);

                try
                {
                    form.LoadFromForm(uiform);
                    // The key is the DocEntry as text; for example, DocEntry 15 gives "15".
                    eventInfo.LayoutKey = form.DocEntry.ToString();

                }
                catch (System.Exception LoadEx)
                {
                    System.Diagnostics.Trace.TraceError(LoadEx.ToString());
                    // A load failure is traced and stops the event instead of being thrown on.
                    BubbleEvent = false;
                }
            }
            catch
            {
                throw;
            }
        }
        public override void OnAfterLayoutKeyPressed(ref LayoutKeyInfo eventInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
        public override bool HandleEvent(ref LayoutKeyInfo eventInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_MainOrdTmp are handled, the same type named in
                // EnableEvent.
                return ConnectionHolder.Application.Forms.Item(eventInfo.FormUID).TypeEx == "DORBEFEN_MainOrdTmp";
            }
            catch
            {
                throw;
            }
        }
    }
}
