/*
 * Before the context menu opens on form "711", stores the right-clicked row in FormDataHolder
 * under the form type and the key "RowClicked". Other handlers can read that key later; the
 * after-hook does nothing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Database.Utilities;
using CylaLia.ProcessForce.UI.Menu;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Equals is an exact, case-sensitive match, and any other form type leaves the
                // stored value unchanged.
                if (formTypeEx.Equals("711"))
                {
                    // Each right-click overwrites this value, so only the most recent row is kept.
                    Core.UI.Tools.FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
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
