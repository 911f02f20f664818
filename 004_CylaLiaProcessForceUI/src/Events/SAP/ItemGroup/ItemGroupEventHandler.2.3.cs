/*
 * Writes a debug log line when click, double-click, matrix link, matrix collapse or validate
 * events arrive, before-phase, for the form type named in EnableEvent; no handler changes the
 * event.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
    [EnableEvent("63")]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Although itemEvent is passed by ref, none of these overrides assign to it, so it passes
        /// on unchanged.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent) => Logger.Debug("New Item Group clicked");

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent) => Logger.Debug("New Item Group double clicked ");

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent) => Logger.Debug("New Item Group MatrixLink Pressed");

        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent) => Logger.Debug("OnMatrixCollapsePressedBefore");

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent) => Logger.Debug("New Item Group Validate");
    }
}
