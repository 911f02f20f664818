/*
 * Claims data events only for form type "1474000006" and does no other work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    class InventoryPostingDataEventHandler : ApplicationDataEvent
    {
        public InventoryPostingDataEventHandler()
        {
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Exact, case-sensitive match; a null FormTypeEx gives false.
                return businessObjectInfo.FormTypeEx == "1474000006";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
