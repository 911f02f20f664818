/*
 * Handles data events for forms whose FormTypeEx is "DORBEFEN_SCReasonCodes". After a successful
 * add it blanks every user data source; after a record loads it builds a scrap-reasons document
 * that reads from the form and writes back to it, with the form frozen meanwhile.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any other form type returns false, so the handlers below are skipped for it.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
            return result;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Clearing happens only when the add succeeded, so a failed add keeps the user's
            // entries.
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
                // The document is cast to the bean type, first filled from the form, then written
                // back to it.
                var udoscReasons = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.otScrapReasons) as CylaLia.ProcessForce.API.Documents.IScrapReasons;
                ((udoscReasons as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(businessObjectInfo.CurrentForm);
                ((udoscReasons as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToFormAfterLoad(businessObjectInfo.CurrentForm);
            }
            catch (System.Exception e)
            {
                // Passing false stops the event and reports the exception message.
                base.SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unfreezing in finally keeps an exception from leaving the form frozen.
                form.Freeze(false);
            }
        }
    }
}
