/*
 * Overrides five "before" form events of ApplicationItemEvent with empty bodies, so each call only
 * runs the PostSharp logging that LogMethod adds.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Attributes;
    using PostSharp.Patterns.Diagnostics;
        
    /// <summary>
    /// EnableEvent links this handler to the key "63".
    /// </summary>
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Like the other overrides, this leaves the by-ref itemEvent unchanged.
        /// </summary>
        [LogMethod]
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [LogMethod]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [LogMethod]
        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }

        [LogMethod]
        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        [LogMethod]
        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
