/*
 * Handles the events enabled by the "63" attribute key. Its five before-stage overrides (menu
 * click and form data add, update, delete and load) all have empty bodies, so none of them runs
 * the base version.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The event arrives by ref, but this empty body leaves it unchanged.
        /// </summary>
        public override void OnMenuClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataAddBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataUpdateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormDataDeleteBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }


        public override void OnFormDataLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
