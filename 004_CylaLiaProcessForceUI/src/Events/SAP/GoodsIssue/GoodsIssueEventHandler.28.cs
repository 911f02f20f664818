using CylaLia.Core.Application;
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using System.Linq;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Events.Args;

namespace CylaLia.ProcessForce.UI.Events.SAP.GoodsIssue
{
    /// <summary>
    /// The form type given here must be the same as the one that HandleEvent compares against.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("720")]
    /// <summary>
    /// Event Handler for handling SAP's Goods Issue
    /// </summary>
    internal class GoodsIssueEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// Overides the OnValidateAfter Event
        /// </summary>
        /// <param name="FormUID">The UID of the Form on which the event has been thrown</param>
        /// <param name="itemEvent">The Item Event Parameters</param>   
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Overides the On Form Load Event
        /// </summary>
        /// <param name="FormUID">The UID of the Form on which the event has been thrown</param>
        /// <param name="itemEvent">The Item Event Parameters</param>    
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The layout is applied after the form has loaded, so that the base screen's items
            // already exist. The path is relative and names the stored form description that
            // supplies the extended layout for form type "720".
            CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, "720", @"\UI\Forms\SAP\GoodsIssue\DORBEFEN_GoodsIssueForm.xml", "GoodsIssue");
        }
        /// <summary>
        /// Overides the OnChooseFromListAfter Event
        /// </summary>
        /// <param name="FormUID">The UID of the Form on which the event has been thrown</param>
        /// <param name="itemEvent">The Item Event Parameters</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// Decides whether this handler handles the event, based on the type of the form that raised it
        /// </summary>
        /// <param name="itemEvent">The Item Event Parameters</param>
        /// <returns>bool - true if the event comes from the Goods Issue form, otherwise false</returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events raised by forms of type "720" reach the overrides in this class. This
            // value has to stay in step with the EnableEvent attribute and with the form type
            // passed to UpdateFormEx.
            return itemEvent.FormTypeEx == "720";
        }
    }
}
