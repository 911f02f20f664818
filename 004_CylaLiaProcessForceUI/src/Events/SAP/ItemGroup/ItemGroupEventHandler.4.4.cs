/*
 * Handles item events through the ApplicationItemEvent base class; only form deactivation reaches
 * the base, while the four other before-hooks are left empty.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SapBusinessOne = SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // itemEvent passes by ref, so any change the base makes reaches the caller.
            base.OnFormDeactivateBefore(FormUID, ref itemEvent);
        }

        /// <summary>
        /// Empty bodies here and below replace the base hooks without calling them.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
