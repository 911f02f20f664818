/*
 * On a right-click in form type 711, records the clicked row in FormDataHolder under the key
 * "RowClicked" for that form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer:ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // Matching on formTypeEx keeps other form types from writing this resource.
            if (formTypeEx.Equals("711"))
            {
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }

        /// <summary>
        /// No work is done after the menu opens.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        { 
        }


    }
}
