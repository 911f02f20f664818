/*
 * Before the context menu opens on form type 711, stores the clicked row in FormDataHolder under
 * "RowClicked", keyed by the form's type.
 */
using CylaLia.Core.UI.EntityMenu;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // For other form types nothing is stored, so any earlier stored row stays as it was.
            if (formTypeEx.Equals("711"))
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
