/*
 * Saves the row that was right-clicked on form type "711", so other code can read it from the
 * shared FormDataHolder.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        [Log]
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx.Equals("711"))
            {
                // The value is stored under the event's FormTypeEx with the key "RowClicked". Each
                // new right-click on that form type overwrites the last row.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);

            }
        }

        /// <summary>
        /// Nothing runs after the menu opens; the row is captured only before.
        /// </summary>
        [Log]
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
