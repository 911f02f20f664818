/*
 * Handles item events for forms of type "DORBEFEN_BPRel", which are linked to a parent form.
 * Pressing item "1" asks the parent's model, found in FormDataHolder under "manager", to update.
 * Choosing card codes from the "CFL_CardCode" list passes them to the same model for the event's
 * row and moves an OK-mode form into update mode. Before the form closes, the parent's
 * "ChildFrmID" value is cleared.
 */
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations

{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The model is stored under the parent form's id, not this form's id. If the
                // resource is missing or of another type, the cast gives null and Update is
                // skipped.
                var viewModel = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                viewModel?.Update();
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if(itemEvent.CFL_Event.SelectedObjects != null)
            {
                ChooseFromListEvent e = (ChooseFromListEvent)itemEvent.CFL_Event;
                if(e.ChooseFromListUID == "CFL_CardCode")
                {
                    var viewModel = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                    var chosenCardCodes = new List<string>();
                    // Reads the CardCode of each selected row in order, so a selection of several
                    // partners becomes one list for the row.
                    for (int i = 0; i < e.SelectedObjects.Rows.Count; i++)
                    {
                        chosenCardCodes.Add(e.SelectedObjects.GetValue("CardCode", i));
                    }
                    viewModel.UpdateBusinessPartnerRelation(itemEvent.Row, chosenCardCodes);
                    // Update mode marks the form as holding unsaved changes once the relation has
                    // been altered.
                    if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type "DORBEFEN_BPRel" are handled.
            var isHandled = itemEvent.FormTypeEx == "DORBEFEN_BPRel";
            return isHandled;
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // "ParentUID" holds the parent form's unique id. If it is blank, there is no parent
            // form to reset.
            var parentID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            if (!string.IsNullOrWhiteSpace(parentID))
            {
                var dataSources = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentID).DataSources;
                var userDataSources = dataSources.UserDataSources;
                var frmChildID = userDataSources.Item("ChildFrmID");
                // Clearing the parent's "ChildFrmID" removes its reference to this closing form.
                frmChildID.Value = string.Empty;

                // Releases the COM objects obtained above.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources, userDataSources, frmChildID);
            }
        }
    }
}
