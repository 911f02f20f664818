/*
 * Handles item events for forms of type DORBEFEN_BPRel, which edit business partner relations on
 * behalf of a parent form. The edit model is kept in FormDataHolder under the parent form's id
 * with the key "manager", so the button and choose-from-list handlers act on the parent's model.
 * On close, the parent's ChildFrmID user data source is cleared so it no longer points to this
 * form.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    [Log]
    internal class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var manager = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;

                // If no resource is stored or it is not an IBusinessPartnerRelationsModel, nothing
                // is updated.
                manager?.Update();
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A choose-from-list that returns no selection ends here with no change.
            if (itemEvent.CFL_Event.SelectedObjects == null)
                return;

            var cflEvnt = itemEvent.CFL_Event;
            if (cflEvnt.ChooseFromListUID == "CFL_CardCode")
            {
                var manager =
                    CylaLia.Core.UI.Tools.FormDataHolder.GetResource(
                        BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as
                        IBusinessPartnerRelationsModel;
                List<string> members = new List<string>();

                // Each selected row adds its CardCode in row order, so picking three partners
                // passes a three-item list for the event's row.
                for (int i = 0; i < cflEvnt.SelectedObjects.Rows.Count; i++)
                {
                    members.Add(cflEvnt.SelectedObjects.GetValue("CardCode", i));
                }

                manager.UpdateBusinessPartnerRelation(itemEvent.Row, members);
                // Only OK mode is switched to update mode, so the form shows a pending change;
                // other modes stay as they are.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            string parentUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            // A blank ParentUID means there is no parent link to clear.
            if (!string.IsNullOrWhiteSpace(parentUID))
            {
                var app = CylaLia.Core.Connection.ConnectionHolder.Application;
                var DataSources = app.Forms.Item(parentUID).DataSources;
                var UserDataSources = DataSources.UserDataSources;
                var ChildFrmID = UserDataSources.Item("ChildFrmID");
                ChildFrmID.Value = String.Empty;

                // Releases the COM objects obtained from the parent form above.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(DataSources, UserDataSources, ChildFrmID);
            }
        }
    }
}
