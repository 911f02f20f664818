// Stand-in for the DlhSoft Gantt controls: a namespace the pick order data handler imports but calls
// nothing in; it holds one internal marker so that its `using` compiles.
namespace DlhSoft.ProjectData.GanttChart.Model { internal static class NamespaceMarker { } }
