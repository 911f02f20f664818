// Stand-in for DlhSoft. The add-on imports this namespace but calls nothing in it; an internal
// marker keeps its `using` compiling.
namespace DlhSoft.ProjectData.PertChart.LightWPF.Controls { internal static class NamespaceMarker { } }
