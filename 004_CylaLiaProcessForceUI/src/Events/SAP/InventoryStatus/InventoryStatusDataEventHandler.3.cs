/*
 * Loads control replacements into form type "154" after its data loads. HandleEvent accepts only
 * events from that form type, and OnFormDataLoadAfter then passes the current form to
 * ControlReplaceManager.Load.
 */
#region

using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

#endregion

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    internal class InventoryStatusDataEventHandler : ApplicationDataEvent
    {
        [LogLevel(Options.Extreeme)]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                var form = businessObjectInfo.CurrentForm;

                // The finally releases the COM form reference even when Load throws.
                try
                {
                    ControlReplaceManager.Load(form);
                    
                }
                finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }

        [LogLevel(Options.Extreeme)]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type return false.
            return businessObjectInfo.FormTypeEx == "154";
        }
    }
}
