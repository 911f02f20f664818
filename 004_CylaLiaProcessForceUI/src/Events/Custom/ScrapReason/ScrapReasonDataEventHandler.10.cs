/*
 * Handles data events for the "DORBEFEN_SCReasonCodes" form. After a successful add it blanks
 * every user data source. After a record loads it reads the form into a scrap-reason document and
 * writes it back, keeping the form frozen throughout.
 */
using System;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type return false and are not processed.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A failed add skips the clearing, so the entered values stay for correction.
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
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // LoadFromForm fills the object before LoadToFormAfterLoad writes it back, so the
                // order matters.
                var ScrapReason = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.SCReasonCodes) as IScrapReasons);
                (ScrapReason as UIUDOBean).LoadFromForm(form);
                (ScrapReason as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Done in finally so the form is unfrozen even when loading throws.
                form.Freeze(false);
            }
        }
    }
}
