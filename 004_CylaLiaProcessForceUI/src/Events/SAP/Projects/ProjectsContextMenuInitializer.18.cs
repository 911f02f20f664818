/*
 * On right-clicks in forms of type "711", records which row was clicked. The row is stored in
 * FormDataHolder so that code running after the menu appears can look it up.
 */
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Forms.Base;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // The check uses the formTypeEx parameter, but the value below is stored under
                // eventInfo.FormTypeEx. Both must match for a later lookup to succeed.
                if (formTypeEx.Equals("711"))
                {
                    // Each right-click overwrites the earlier "RowClicked" value, so only the
                    // latest row is kept.
                    FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// The after hook does nothing; the row is saved in the before hook.
        /// </summary>
        public override void OnRightClickAfter(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }
    }
}
