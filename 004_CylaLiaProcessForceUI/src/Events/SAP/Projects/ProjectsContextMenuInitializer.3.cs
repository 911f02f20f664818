/*
 * Before a right-click on form type "711" is processed, stores the clicked row in FormDataHolder
 * under "RowClicked", keyed by form type; the after hook does nothing.
 */
using CylaLia.ProcessForce.Database.Models;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    using CylaLia.Core.UI.Attributes;

    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;

    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The check uses the formTypeEx parameter, but the stored key comes from
            // eventInfo.FormTypeEx.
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
