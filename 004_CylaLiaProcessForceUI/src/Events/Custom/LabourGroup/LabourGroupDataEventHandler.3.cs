/*
 * Handles data events for forms of type "CT_PC_OLGR": HandleEvent limits the handler to that form
 * type, and after a successful add it clicks item "4" on the same form.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.AddOnInstall;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.Models;
using CylaLia.ProcessForce.Models.MenuItem;
using CylaLia.Core.UI.Menu;

using System;
using CylaLia.Core.UDO;
using CylaLia.Core.UDO.Core;
using CylaLia.ProcessForce.UDO;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.PFData;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.LabourGroup
{
    [EnableEvent("CT_PC_OLGR")]
    class LabourGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing happens when the add failed, when GetBubbleEvent returns false, or when the
            // form type differs.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OLGR" && businessObjectInfo.ActionSuccess && GetBubbleEvent())
            {
                businessObjectInfo.CurrentForm.Items.Item("4").Click();
            }
        }

      

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, and a null FormTypeEx throws here
            // instead of returning false.
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OLGR");
        }

        public LabourGroupDataEventHandler()
        {
        }
    }   
}
