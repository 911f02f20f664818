/*
 * Handles data events for "DORBEFEN_SCReasonCodes" forms: after a successful add it blanks every
 * user data source, and after a load it reads the form into a scrap-reasons document and writes it
 * back while the form is frozen.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only a successful add clears the fields, so a failed add keeps what the user
            // entered.
            if (businessObjectInfo.ActionSuccess)
            {
                for (var i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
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
                // The document reads the form's values first; only then does LoadToFormAfterLoad
                // write back into the same form.
                var scrapReasons = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ScrapReasons) as IScrapReasons;
                (scrapReasons as API.Core.UIUDOBean).LoadFromForm(form);
                (scrapReasons as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // Errors go to SetBubbleEvent with the exception message, and the finally block
                // still unfreezes the form.
                SetBubbleEvent(false, ex.Message);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }
}
