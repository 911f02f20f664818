/*
 * Handles item and menu events of CT_PC_OCCT forms. Each form is put into add mode as it loads.
 * Whenever the form's status changes while it is shown, item "4" is clicked if it is enabled.
 * HandleEvent filters events to that form type.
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
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Tools.CFLs;
using CylaLia.Core.UI.Tools.DataSelector;

namespace CylaLia.ProcessForce.UI.Events.Custom.CostCategory
{
    [EnableEvent("CT_PC_OCCT")]
    partial class CostCategoryEventHandler : ApplicationItemEvent
    {

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is kept in oForm and switched to add mode before loading finishes, so a new
            // form starts ready for a new record.
            oForm = itemEvent.CurrentForm;
            oForm.Mode = SAP.BoFormMode.fm_ADD_MODE;
        }

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            var form = menuEvent.CurrentForm;
            // No click happens for a hidden form or when item "4" is disabled, so a status change
            // on such a form does nothing.
            if(form.Visible && form.Items.Item("4").Enabled)
                form.Items.Item("4").Click(SAP.BoCellClickType.ct_Regular);
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx.Equals("CT_PC_OCCT");
        }

        private SAP.Form SetForm(string formUID)
        {
            // Looks the form up among the application's open forms by its unique ID.
            return ConnectionHolder.Application.Forms.Item(formUID);
        }

    }

}
