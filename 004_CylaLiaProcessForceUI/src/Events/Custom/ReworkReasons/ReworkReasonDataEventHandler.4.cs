/*
 * After a DORBEFEN_RWReasonCodes form loads its data, builds a blank rework reason document, fills
 * it from the form and lets LoadToFormAfterLoad write its values back, all while the form is
 * frozen.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Operations.Reporting;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.ReworkReasons
{
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_RWReasonCodes")]
    class ReworkReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_RWReasonCodes";
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // A new document is built for each load, so nothing is kept between events.
                IReworkReason udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ReworkReason) as IReworkReason;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                // Any exception cancels through SetBubbleEvent with the exception message, and the
                // finally block still unfreezes the form.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
