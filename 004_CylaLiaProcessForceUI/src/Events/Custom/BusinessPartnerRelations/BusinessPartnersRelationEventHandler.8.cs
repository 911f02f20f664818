/*
 * Handles SAP Business One events for forms of type DORBEFEN_BPRel, using a model stored in
 * FormDataHolder under the parent form's id and the key "manager". Pressing item "1" tells that
 * model to update. Picking partners from CFL_CardCode passes their card codes to the model for the
 * event row and marks the form as changed. Closing the form clears the parent's ChildFrmID value.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        [ExtremelyVerbose]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            string uid = itemEvent.ItemUID;
            // Item "1" is the standard confirm button, so the model is updated only after that
            // press.
            if (uid == "1")
            {
                var businessPartnerRelationsModel = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                // Without a model registered for the parent form there is nothing to update.
                if (businessPartnerRelationsModel is null)
                {
                    return;
                }

                businessPartnerRelationsModel.Update();
            }
        }

        [ExtremelyVerbose]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // A cancelled selection returns no objects, so nothing changes.
            if (itemEvent.CFL_Event.SelectedObjects==null)
                return;
            ChooseFromListEvent vals = itemEvent.CFL_Event;
            string cflID = vals.ChooseFromListUID;

            if (cflID == "CFL_CardCode")
            {
                var businessPartnerRelationsModel = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                var cardCodes = new List<string>();
                // Each selected row gives one card code in selection order, so choosing three
                // partners sends three codes for the same event row.
                for (var i = 0; i < vals.SelectedObjects.Rows.Count; i++)
                {
                    cardCodes.Add((string)vals.SelectedObjects.GetValue("CardCode", i));
                }
                businessPartnerRelationsModel.UpdateBusinessPartnerRelation(itemEvent.Row, cardCodes);
                // Switching from OK to Update mode flags unsaved changes, and other modes are left
                // unchanged.
                if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }

        [ExtremelyVerbose]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
        }

        [ExtremelyVerbose]
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var parentUID=itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            // A blank parent id means there is no parent form to clear.
            if (!string.IsNullOrWhiteSpace(parentUID))
            {
                var parentFormds = Core.Connection.ConnectionHolder.Application.Forms.Item(parentUID).DataSources;
                var _UserDataSources = parentFormds.UserDataSources;
                var childFrmID_DS = _UserDataSources.Item("ChildFrmID");
                childFrmID_DS.Value = string.Empty;

                Core.DI.Tools.Memory.ReleaseComObject(parentFormds, _UserDataSources, childFrmID_DS);
            }

        }
    }
}
