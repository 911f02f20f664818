/*
 * On a right-click in form type 711, stores the clicked row number in FormDataHolder under the
 * form type and the key "RowClicked".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.TransferOrder;
using CylaLia.ProcessForce.UI.Forms.TransferOrder;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
            // Any other form type leaves the stored value unchanged.
            if (formTypeEx.Equals("711"))
            {
                // Runs in the before stage, so the row is stored before any menu item can be
                // picked.
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent,
            string formTypeEx)
        {
        }
    }
}
