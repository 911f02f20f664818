namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    /// <summary>
    /// Attribute ties this empty handler to form type "DORBEFEN_ManufacOrd"; behavior is inherited.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ManufacOrd")]
    class ManufacturingOrderContextMenuEventHandler : global::CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
    }
}
