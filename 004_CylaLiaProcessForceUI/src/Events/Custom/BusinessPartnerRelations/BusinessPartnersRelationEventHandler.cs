/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_BPRel", a child form whose data
 * lives in a model that the parent form registers under the key "manager". Choosing business
 * partners from the list hands their CardCodes to that model and marks the form changed. Pressing
 * button "1" tells the model to update. Closing the form clears the parent's link to it.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        #region Overrides of ApplicationItemEvent

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "1" is the standard OK/Update button of an SAP Business One form.
                if (itemEvent.ItemUID == "1")
                {
                    // The model is looked up by the parent form's id, not this form's, so edits
                    // here go to the parent's data; if no model is registered, the press does
                    // nothing.
                    var model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                    if (model != null)
                    {
                        model.Update();
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SelectedObjects is null when the list is closed without a choice.
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    var cflEvent = itemEvent.CFL_Event;
                    if (cflEvent.ChooseFromListUID == "CFL_CardCode")
                    {
                        var model = CylaLia.Core.UI.Tools.FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                        if (model == null)
                        {
                            return;
                        }
                        var values = new List<string>();
                        // One CardCode is collected per selected row, in selection order, and the
                        // whole set is applied to the row the list was opened from.
                        for (int i = 0; i < cflEvent.SelectedObjects.Rows.Count; i++)
                        {
                            values.Add(cflEvent.SelectedObjects.GetValue("CardCode", i));
                        }
                        model.UpdateBusinessPartnerRelation(itemEvent.Row,values);
                        // Moving from OK to Update mode shows unsaved changes, so button "1" then
                        // acts as an update.
                        if (itemEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            itemEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from this form type reach the handlers above.
                return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // An empty ParentUID means there is no parent form whose link needs clearing.
                var parent = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
                if (!string.IsNullOrWhiteSpace(parent))
                {
                    var dataSource = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parent).DataSources;
                    var userDataSources = dataSource.UserDataSources;
                    var childFormIDUserDS = userDataSources.Item("ChildFrmID");
                    // Blanking ChildFrmID removes the parent's reference to this closing form.
                    childFormIDUserDS.Value = string.Empty;
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource, userDataSources, childFormIDUserDS);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

    }
}
