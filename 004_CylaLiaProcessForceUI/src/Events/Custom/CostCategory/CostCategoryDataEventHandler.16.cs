/*
 * Reacts to data events of forms of type CT_PC_OCCT. After a record has been added successfully,
 * it clicks item "4" on the same form. HandleEvent limits the handler to that form type.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.ProgressBar;
using CylaLia.Core.DI.Data;
using CylaLia.Core.Shared.Resources;
using CylaLia.Core.DI.Interfaces;
using CylaLia.ProcessForce.SystemForms;
using CylaLia.Core.DI.Database;

using SAP = SAPbouiCOM;
using CylaLia.ProcessForce.Models.Exceptions.ProcessForce.Costing;
using CylaLia.ProcessForce.Managers.ProcessForce;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    class CostCategoryDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The click happens only when the add really succeeded and GetBubbleEvent still
            // reports true. A failed add leaves the form untouched.
            if (businessObjectInfo.FormTypeEx == "CT_PC_OCCT" &&
                businessObjectInfo.ActionSuccess && 
                GetBubbleEvent())
            {
                (businessObjectInfo.CurrentForm.Items.Item("4")).Click(SAP.BoCellClickType.ct_Regular);
            }
        } 
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("CT_PC_OCCT");
        }
    }

}
