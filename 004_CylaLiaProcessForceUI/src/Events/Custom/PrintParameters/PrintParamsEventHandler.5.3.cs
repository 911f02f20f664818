/*
 * Routes five "before" events (print, print data, edit report, choose-from-list and right click)
 * to a per-form service. Each override first runs the inherited handling. It then asks the service
 * factory for the service matching the form UID and forwards the event. Forwarding happens only
 * when that service implements IPrintService and reports the order-with-document form type. No
 * state is kept between events, because each handler looks up the service on its own.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Services.Interfaces;
using CylaLia.ProcessForce.Services.PrintParams;
using CylaLia.ProcessForce.TypeCasters;
using PostSharp.Patterns.Diagnostics;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Other event kinds fall back to the inherited ApplicationItemEvent behaviour, since only
    /// these five are overridden.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The base handling runs before the service, so the inherited logic sees the event
            // first.
            base.OnPrintBefore(FormUID, ref itemEvent);
            IService service = ProcessForceLibrary.Services.Factories.ServiceFactory.CreateService(FormUID);
            // A service that implements IPrintService but belongs to another form type is ignored.
            // Forms with no service, where the factory returns null, are ignored too.
            if (service != null && service is IPrintService && service.getFormType() == GlobalValues.FORM_ORDERWITHDOCUMENT)
            {
                (service as IPrintService).BeforePrint(FormUID);
            }
        }

        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnPrintDataBefore(FormUID, ref itemEvent);
            IService service = ProcessForceLibrary.Services.Factories.ServiceFactory.CreateService(FormUID);
            if (service != null && service is IPrintService && service.getFormType() == GlobalValues.FORM_ORDERWITHDOCUMENT)
            {
                (service as IPrintService).BeforePrintData(FormUID);
            }
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnEditReportBefore(FormUID, ref itemEvent);
            IService service = ProcessForceLibrary.Services.Factories.ServiceFactory.CreateService(FormUID);
            if (service != null && service is IPrintService && service.getFormType() == GlobalValues.FORM_ORDERWITHDOCUMENT)
            {
                (service as IPrintService).BeforeEditReport(FormUID);
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnChooseFromListBefore(FormUID, ref itemEvent);
            IService service = ProcessForceLibrary.Services.Factories.ServiceFactory.CreateService(FormUID);
            // The event object is passed along here, unlike the three print hooks, so the service
            // can inspect which item triggered the list.
            if (service != null && service is IPrintService && service.getFormType() == GlobalValues.FORM_ORDERWITHDOCUMENT)
            {
                (service as IPrintService).ChooseFromListBefore(FormUID, itemEvent);
            }
        }

        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnRightClickBefore(FormUID, ref itemEvent);
            IService service = ProcessForceLibrary.Services.Factories.ServiceFactory.CreateService(FormUID);

            // Right clicks also hand over the event so the service can react to the clicked item.
            if (service != null && service is IPrintService && service.getFormType() == GlobalValues.FORM_ORDERWITHDOCUMENT)
            {
                (service as IPrintService).BeforeRightClick(FormUID, itemEvent);
            }
        }
    }
}
