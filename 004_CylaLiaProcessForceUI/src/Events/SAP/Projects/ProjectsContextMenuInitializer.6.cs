/*
 * On form type 711, it records which row was right-clicked before the context menu opens. It
 * stores eventInfo.Row in FormDataHolder under the form type and the key "RowClicked", so other
 * code can read it with the same pair.
 */
using CylaLia.Core.UI.MenuManagement;
using CylaLia.Core.UI.UDO;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.Application;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{   
	[EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {        
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // This check repeats the attribute's filter on the form type passed to the method.
            if (formTypeEx.Equals("711"))
            {
                // The key uses the form type and no form instance, so a newer right-click on the
                // same form type replaces the value.
                CylaLia.Core.UI.Tools.FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

    }
}
