/*
 * Remembers which row was right-clicked on form type 711 so that later menu handling can read it.
 * Before the context menu opens, the row is stored in FormDataHolder under the key "RowClicked"
 * for the form type. Nothing is done after the menu opens.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.ProcessForce.Notifications.CommentsSupport;
using CylaLia.ProcessForce.Notifications.Events;
using CylaLia.ProcessForce.Core.Database;
using CylaLia.ProcessForce.Notifications.UI;
using CylaLia.ProcessForce.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Projects;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.WindowHelpers;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            base.OnRightClickBefore(ref eventInfo, BubbleEvent, formTypeEx);

            // Only form type 711 is handled here, so right-clicks on other form types store
            // nothing.
            if (formTypeEx.Equals("711"))
            {
                // Each right-click overwrites the stored value, so only the most recent row is
                // held.
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }

        /// <summary>
        /// This override is left empty and does not call the base implementation, unlike the before
        /// handler.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
