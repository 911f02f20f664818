// Stand-in for DlhSoft. The add-on imports these namespaces but calls nothing in them; each holds
// one internal marker so that its `using` compiles. No public member is declared here.

namespace DlhSoft.HierarchicalData { internal static class NamespaceMarker { } }
namespace DlhSoft.ProjectData { internal static class NamespaceMarker { } }
namespace DlhSoft.ProjectData.GanttChart.Controls { internal static class NamespaceMarker { } }
namespace DlhSoft.Data.ControlsEx { internal static class NamespaceMarker { } }
namespace DlhSoft.Data.Controls.ComponentModel { internal static class NamespaceMarker { } }
namespace DlhSoft.Windows.Controls.Primitives { internal static class NamespaceMarker { } }
namespace DlhSoft.Windows.Input { internal static class NamespaceMarker { } }
namespace DlhSoft.Windows.Data.Controls { internal static class NamespaceMarker { } }
namespace DlhSoft.ProjectData.GanttChart.WPF { internal static class NamespaceMarker { } }
namespace DlhSoft.ProjectData.PertChart.LightWPF.Model { internal static class NamespaceMarker { } }

// Stand-in for the DlhSoft Gantt controls: a namespace the pick order data handler imports but calls
// nothing in; it holds one internal marker so that its `using` compiles.
namespace DlhSoft.ProjectData.GanttChart.Model { internal static class NamespaceMarker { } }
