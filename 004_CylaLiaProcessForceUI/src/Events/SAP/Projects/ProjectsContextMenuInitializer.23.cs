/*
 * On a right-click in form type "711", stores the clicked row from the event info through
 * FormDataHolder.SetResource. The value is stored under the form type and the key "RowClicked".
 * The after hook is empty, so the handler's only effect happens before the menu is shown.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.MasterData;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using UDO = CylaLia.ProcessForce.API.BusinessObjects.UDO;
using HR = CylaLia.ProcessForce.API.HumanResources;
using ED = CylaLia.ProcessForce.API.BusinessObjects.EmployeesDays;
using DBTool = CylaLia.ProcessForce.Database.Tools.StringTools;
using DBSettings = CylaLia.ProcessForce.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Native.UI;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.Projects
{
    [EnableEvent("711")]
    public class ProjectsContextMenuInitializer : ApplicationRightClickEvent
    {

        public override void OnRightClickBefore(ref CylaLia.Core.UI.Events.PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            // The check uses the formTypeEx parameter, while the resource key below is built from
            // eventInfo.FormTypeEx.
            if (formTypeEx.Equals("711"))
            {
                // The key is the form type and not a form instance.
                FormDataHolder.SetResource(eventInfo.FormTypeEx, "RowClicked", eventInfo.Row);
            }
        }
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }
    }
}
