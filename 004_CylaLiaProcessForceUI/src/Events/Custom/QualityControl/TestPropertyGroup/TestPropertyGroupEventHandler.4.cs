/*
 * Accepts item events only from forms whose extended type matches the one in its EnableEvent
 * attribute.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.UI.Screens.QualityControl.TestPropertyGroup;
    using CylaLia.ProcessForce.Application;
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_TestPrpGrp")]
    [LogNLogTrace]
    internal class TestPropertyGroupEventHandler : ApplicationItemEvent
    {
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Uses an exact, case-sensitive string comparison, so any other form type yields
            // false.
            return itemEvent.FormTypeEx == "DORBEFEN_TestPrpGrp";
        }
    }
}
