// Replacement of the maker's framework (CylaLia.Core), written from its callers (004
// src/Forms/Custom/GanttChart/GanttChartForm.cs names it in a using alias only).
namespace CylaLia.Core.UI.Controls
{
    /// <summary>A panel control of the framework's forms.</summary>
    public class Panel
    {
    }
}
