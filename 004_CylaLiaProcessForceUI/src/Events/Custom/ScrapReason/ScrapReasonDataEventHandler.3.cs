/*
 * Handles data events for the form whose FormTypeEx is "DORBEFEN_SCReasonCodes". After a
 * successful add it blanks every user data source. After a load it builds a scrap-reason document,
 * fills it from the form and writes it back while the form is frozen. A failure there cancels the
 * event with the exception's message.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A failed add leaves the entered values in place.
            if (businessObjectInfo.ActionSuccess)
            {
                for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
                }
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is read from the current form and then written back through its
                // after-load step.
                IScrapReasons scrap = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.pfScrapReason) as IScrapReasons;
                ((object)scrap as UIUDOBean).LoadFromForm(form);
                ((object)scrap as UIUDOBean).LoadToFormAfterLoad(form);

            }
            catch (Exception ex)
            {
                // False stops the event from bubbling and passes the exception text along.
                base.SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                // Runs even after the early return, so the form is never left frozen.
                form.Freeze(false);
            }
        }
    }
}
