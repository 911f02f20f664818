/*
 * Reacts to data events of the scrap reason codes form: after a successful add it blanks every
 * user data source, and after a load it refills the form through the scrap reasons document while
 * the form is frozen.
 */
using CylaLia.Core.Logging;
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
    class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type equals this exact string reach the overrides below.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After a failed add, the entered values stay in the form.
            if (businessObjectInfo.ActionSuccess)
            {
                for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
                }
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document first reads the loaded values from the form, then writes its
                // after-load state back to it.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ScrapReasons) as IScrapReasons;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception e)
            {
                // The exception's message is passed to SetBubbleEvent along with false.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Runs on every path, so an exception cannot leave the form frozen.
                form.Freeze(false);
            }
        }
    }
}
