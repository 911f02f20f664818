/*
 * Remembers which row was right-clicked on forms of type 711 by storing it in FormDataHolder under
 * the "RowClicked" key. Other code can read that row back later.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Project;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Taxes;
using CylaLia.ProcessForce.UI.Documents;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // The check uses formTypeEx, but the store is keyed by eventInfo.FormTypeEx, which
                // is the form type rather than a form instance, and each new right-click writes
                // over the saved row.
                if (formTypeEx.Equals("711"))
                {
                    CylaLia.Core.UI.Tools.FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
                }
            }
            finally
            {

            }
        }

        /// <summary>
        /// Nothing happens after the right-click.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            finally
            {

            }
        }
    }
}
