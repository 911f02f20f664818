/*
 * Handles item events for the business partner relations window: pressing item "1" tells the
 * parent form's model to update, choosing card codes from a list writes them into the model for
 * the current row, and closing the window clears the "ChildFrmID" link on the form named in
 * "ParentUID". The model is looked up in FormDataHolder by the parent form id under the key
 * "manager".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    /// <summary>
    /// Events are handled only for the window type "DORBEFEN_BPRel", matching the check in
    /// HandleEvent.
    /// </summary>
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                // When no model is registered for the parent form, nothing is updated.
                if (model != null) model.Update();
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // With no selected objects there is nothing to copy, so the event is ignored.
            if (itemEvent.CFL_Event.SelectedObjects==null)
                return;
            var evt = itemEvent.CFL_Event;
            if (evt.ChooseFromListUID == "CFL_CardCode")
            {
                var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                var result = new List<string>();
                // Collects one CardCode per selected row; for example, two selected rows give a
                // two-item list for itemEvent.Row.
                for (int i = 0; i < evt.SelectedObjects.Rows.Count; i++)
                    result.Add(evt.SelectedObjects.GetValue("CardCode", i));
                model.UpdateBusinessPartnerRelation(itemEvent.Row, result);
                // Switching OK mode to update mode marks the form as changed; other modes are left
                // as they are.
                if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;


            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var childFormID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            if (!string.IsNullOrWhiteSpace(childFormID))
            {
                var dataSources=Core.Connection.ConnectionHolder.Application.Forms.Item(childFormID).DataSources;
                var usd = dataSources.UserDataSources;
                var chForm = usd.Item("ChildFrmID");
                chForm.Value = string.Empty;
               
                // Releases the COM objects fetched above once the field has been cleared.
                Core.DI.Tools.Memory.ReleaseComObject(new object[] { dataSources, usd, chForm });
            }
        }
    }
}
