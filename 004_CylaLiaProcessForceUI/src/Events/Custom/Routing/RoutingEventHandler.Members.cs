using System.Collections.Generic;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    /// <summary>
    /// The routing handler's state that its pieces set and read: the sort direction of the operations'
    /// sequence column, the matrix and grids whose row selection it follows, the grid last worked on,
    /// and the form sizes its matrix width is worked out from, which its pieces read as the class's
    /// own (static) sizes.
    /// </summary>
    internal partial class RoutingEventHandler
    {
        private BoGridSortType SequenceSortType;
        private List<string> gridUids;
        private static string currentGrid;
        private static new int defaultFormHeight;
        private static new int defaultFormWidth;
        private static new int currentFormHeight;
        private static new int currentFormWidth;
        private static new int newFormHeight;
        private static new int newFormWidth;
    }
}
