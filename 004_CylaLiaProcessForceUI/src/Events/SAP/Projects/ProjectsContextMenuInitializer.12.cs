/*
 * On right-clicks in form 711, records the clicked row before the context menu opens, so later
 * handlers can read which row was targeted.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The check runs only when the form type is exactly "711".
            if (formTypeEx.Equals("711"))
            {
                // The row is stored under the "RowClicked" key for the event's form type,
                // replacing any earlier value for that key.
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
