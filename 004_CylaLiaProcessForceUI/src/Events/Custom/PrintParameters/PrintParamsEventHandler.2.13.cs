/*
 * Binds one handler class to SAP Business One UI events through ApplicationItem attributes: an
 * item press, a double click on item 5 of form type 1320000054, and a matrix link press, matrix
 * collapse press and validate on form type 1320000049. LogAspect adds PostSharp logging, shaped by
 * the AspectConfiguration selection patterns. Each overridden before-event method has an empty
 * body.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.ProductionOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// Each entry pairs a UID with an event type; FormTypes and ItemUIDs narrow where it applies,
    /// and this first entry sets neither.
    /// </summary>
    [ApplicationItem(UID = "2200055961", Type = EventType.et_ITEM_PRESSED)]
    [ApplicationItem(UID = "1320000054", Type = EventType.et_DOUBLE_CLICK, FormTypes = new[] { "1320000054" }, ItemUIDs = new[] { "5" })]
    [ApplicationItem(UID = "1320000049", Type = EventType.et_MATRIX_LINK_PRESSED,FormTypes = new string[]{ "1320000049"}, ItemUIDs = new[]{"3"})]
    [ApplicationItem(UID = "1320000054", Type = EventType.et_MATRIX_COLLAPSE_PRESSED, FormTypes = new string[] { "1320000049" }, ItemUIDs = new[] { "3" })]
    [ApplicationItem(UID = "1320000054", Type = EventType.et_VALIDATE, FormTypes = new string[] { "1320000049" }, ItemUIDs = new[] { "10000329" })]


    [AspectConfiguration(SelectionRegex = @"1320000049_OnItemPress")]
    [AspectConfiguration(SelectionRegex = @"1320000049_OnDoubleClick")]
    [AspectConfiguration(SelectionRegex = @"1320000049_OnMatrixLinkPressed")]
    [AspectConfiguration(SelectionRegex = @"1320000049_OnValidate")]
    [LogAspect]
    class PrintParamsEventHandler : ApplicationItemEvent
    {

        // The ref event argument is left unchanged here.
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
