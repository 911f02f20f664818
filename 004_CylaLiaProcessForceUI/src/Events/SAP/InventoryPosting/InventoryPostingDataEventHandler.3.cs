/*
 * Filters business-object data events so that only those raised on forms of type 1474000006, the
 * type named in its EnableEvent attribute, are handled.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryPosting
{
    [EnableEvent("1474000006")]
    internal class InventoryPostingDataEventHandler : ApplicationDataEvent
    {
        public InventoryPostingDataEventHandler()
            : base()
        {
        }

        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Ordinal string equality, so any other form type, or a null one, returns false.
                return businessObjectInfo.FormTypeEx == "1474000006";
            }
            catch (System.Exception)
            {

                throw;
            }
        }
    }
}
