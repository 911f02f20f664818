namespace CylaLia.ProcessForce.UI.Events.SAP.Warehouses
{
    public partial class WarehousesDataEventHandler
    {
        /// <summary>
        /// Set after a warehouse's update when its bin locations were switched on or off; the item
        /// handler of the same screen then rebuilds the add-on's menus once and clears it.
        /// </summary>
        internal static bool RebuildMenu;
    }
}
