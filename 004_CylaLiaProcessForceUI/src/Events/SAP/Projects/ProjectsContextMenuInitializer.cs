/*
 * Before a right-click on a form of type "711", the clicked row number is saved under the key
 * "RowClicked" through FormDataHolder. The after-click handler does nothing.
 */
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    using Core.UI.Attributes;
    using Core.UI.Events;
    using Core.UI.Tools;

    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref global::CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // The check uses the formTypeEx parameter, but the resource is stored under
                // eventInfo.FormTypeEx.
                if (formTypeEx.Equals("711"))
                {
                    FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The empty try body means this override adds no behaviour after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref global::CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
