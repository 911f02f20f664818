/*
 * Overrides three before-event hooks of ApplicationItemEvent (form data load, picker click and
 * grid sort) in a class marked with EnableEvent("63"); each hook runs an empty try block and
 * rethrows whatever it catches.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception e)
            {
                // A bare throw rethrows the caught exception with its original stack trace, so the
                // caller sees the failure unchanged.
                throw;
            }
        }

        public override void OnPickerClickedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        public override void OnGridSortBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
