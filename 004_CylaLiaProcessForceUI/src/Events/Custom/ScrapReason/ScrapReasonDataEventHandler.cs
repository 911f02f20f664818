/*
 * Handles data events for forms whose FormTypeEx matches the event name. After a successful add it
 * blanks every user data source on the form. After a load it builds a scrap-reasons document that
 * reads the loaded form and writes back to it while the form is frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        private const string EnableEventName = "DORBEFEN_SCReasonCodes";

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the constant are handled; other forms are
            // skipped.
            return businessObjectInfo.FormTypeEx == EnableEventName;
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Values are cleared only when the add succeeded, so a failed add keeps what the user
            // entered.
            if (businessObjectInfo.ActionSuccess)
            {
                for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = System.String.Empty;
                }
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document reads and rewrites the form; the
                // finally block unfreezes it even when loading throws.
                form.Freeze(true);
                IScrapReasons scrapReason = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfScrapReasonsColl) as IScrapReasons;
                // The document first reads the loaded form's values, then writes its results back
                // to the same form.
                scrapReason.LoadFromForm(form);
                scrapReason.LoadToFormAfterLoad(form);
            }
            catch (System.Exception ex)
            {
                // Any failure is reported with the exception message through SetBubbleEvent(false,
                // ...) instead of propagating.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
