/*
 * Handles SAP Business One UI events for the business partner relations form, a child form opened
 * from a parent form. The parent's model is stored in FormDataHolder under "manager" and keyed by
 * the parent form's ID. Pressing item "1" calls the model's Update. Choosing card codes from the
 * list passes them to the model for the event's row. Closing the form clears the parent's
 * ChildFrmID user data source.
 */
using System;
using System.Collections.Generic;
using System.Data;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Application;
using CylaLia.ProcessForce.UI.PackageSpecific;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Database.Fetchers;
using CylaLia.Core.DI.BusinessPartner;
using CylaLia.Core.Tools;
using CylaLia.Core.Logging;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent(BusinessPartnerRelationsForm.FORMTYPEEX)]
    class BusinessPartnersRelationEventHandler:ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            switch (itemEvent.ItemUID)
            {
                case ("1"):
                    // The model is looked up by the parent form's ID, so this form and its parent
                    // share it; if no resource of that type is found, the press does nothing.
                    var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                    if (model != null) model.Update();
                    break;
            }
        }


        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            // With no selected objects there are no card codes to pass on, so the event is
            // ignored.
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
            var cflEvent = itemEvent.CFL_Event;
            if (cflEvent.ChooseFromListUID == "CFL_CardCode")
            {
                var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;

                List<string> selectedBP = new List<string>();
                // Collects the CardCode of every selected row, so picking two partners yields a
                // two-item list for the same row.
                for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                {

                    selectedBP.Add(cflEvent.SelectedObjects.GetValue("CardCode", i));

                }
                model.UpdateBusinessPartnerRelation(itemEvent.Row, selectedBP);
                // Switching from OK to update mode marks the form as changed after the model was
                // altered.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;

            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to the relations form type.
            return itemEvent.FormTypeEx == BusinessPartnerRelationsForm.FORMTYPEEX;
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var psParentFrmID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            // An empty ParentUID means no parent form is known, so nothing is cleared.
            if (!string.IsNullOrWhiteSpace(psParentFrmID))
            {
                dynamic dsCall = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(psParentFrmID).DataSources;
                dynamic UDSCall = dsCall.UserDataSources;
                dynamic UDSChildFrmID = UDSCall.Item("ChildFrmID");
                UDSChildFrmID.Value = string.Empty;            
                // Releases the COM objects taken from the parent form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsCall, UDSCall, UDSChildFrmID);
            }
        }
    }
}
