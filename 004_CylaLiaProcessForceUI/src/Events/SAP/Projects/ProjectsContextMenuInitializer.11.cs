/*
 * Records which row was right-clicked on forms of type 711. Before the context menu opens, the row
 * number is stored in FormDataHolder under the form type and the key "RowClicked", where other
 * code can read it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Only form type 711 stores the row. The store is keyed by eventInfo.FormTypeEx, not
            // by this parameter.
            if (formTypeEx.Equals("711"))
            {
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
