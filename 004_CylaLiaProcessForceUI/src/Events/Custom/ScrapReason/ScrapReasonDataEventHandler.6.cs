/*
 * Handles SAP Business One data events for forms of type DORBEFEN_SCReasonCodes. After a
 * successful add, it blanks every user data source. After a record loads, it creates a scrap
 * reasons document through the factory, reads the form into it and then loads it back into the
 * form. The form stays frozen during that work so it redraws only once.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Core.DataAccessLayer;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are not handled here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // If the add fails, the user data sources keep the values that were entered.
            if (businessObjectInfo.ActionSuccess)
            {
                for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = String.Empty;
                }
            }
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.IScrapReasons Document = ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otScrapReasons) as CylaLia.ProcessForce.API.Documents.IScrapReasons;
                (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception Ex)
            {
                // Any exception goes to SetBubbleEvent with false and its message, including a
                // failed cast that leaves Document null.
                SetBubbleEvent(false, Ex.Message);
            }
            finally
            {
                // This runs even after an exception, so the form is never left frozen.
                form.Freeze(false);
            }
        }
    }
}
