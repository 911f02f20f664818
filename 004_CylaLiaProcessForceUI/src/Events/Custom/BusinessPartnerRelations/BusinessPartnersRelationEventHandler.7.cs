/*
 * Handles UI events for forms of type DORBEFEN_BPRel, which are linked to a parent form.
 * HandleEvent filters incoming events by form type. The other handlers fetch a model stored under
 * the parent form's id with the key "manager". Pressing item "1" calls Update on that model.
 * Choosing business partners in CFL_CardCode passes their codes to the model for the event's row.
 * Closing the form clears the parent's "ChildFrmID" value. Each handler rethrows any exception
 * unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [ExtremeLogging]
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                switch (itemEvent.ItemUID)
                {
                    case "1":
                        // The model is looked up by the parent form's id, not this form's, so it
                        // is shared with the parent. If nothing of that type is stored under
                        // "manager", the press does nothing.
                        IBusinessPartnerRelationsModel businessPartnerRelationsModel = FormDataHolder.GetResource(Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                        if (businessPartnerRelationsModel != null)
                        {
                            businessPartnerRelationsModel.Update();
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A null selection skips all handling, leaving the model and form mode untouched.
                if (itemEvent.CFL_Event.SelectedObjects != null)
                    switch (itemEvent.CFL_Event.ChooseFromListUID)
                    {
                        case "CFL_CardCode":
                            IBusinessPartnerRelationsModel businessPartnerRelationsModel = FormDataHolder.GetResource(Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                            // Collects the CardCode value of every selected row in selection
                            // order. For example, choosing three partners yields three codes, all
                            // applied to the single row given by itemEvent.Row.
                            List<string> CardCodes = new List<string>();
                            for (int i = 0; i < itemEvent.CFL_Event.SelectedObjects.Rows.Count; i++)
                            {
                                CardCodes.Add(itemEvent.CFL_Event.SelectedObjects.GetValue("CardCode", i));
                            }

                            businessPartnerRelationsModel.UpdateBusinessPartnerRelation(itemEvent.Row, CardCodes);

                            // Moving from OK to Update mode marks the form as changed after the
                            // model update. A form already in another mode keeps it.
                            if (itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE) itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                            break;
                    }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {

                Boolean _result = false;
                // Only events from forms of type DORBEFEN_BPRel are handled here.
                _result = itemEvent.FormTypeEx == "DORBEFEN_BPRel";
                return _result;

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ParentUID comes from this form's own user data source. If it is blank or
                // whitespace, the parent form is never looked up.
                var parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
                if (!string.IsNullOrWhiteSpace(parentFormUID))
                {
                    var parentDataSources = Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID).DataSources;
                    var userDataSources = parentDataSources.UserDataSources;
                    var userDataSource = userDataSources.Item("ChildFrmID");
                    userDataSource.Value = string.Empty;
                    // Releases the three COM objects taken from the parent form once the value has
                    // been cleared.
                    Core.DI.Tools.Memory.ReleaseComObject(parentDataSources,
                                                         userDataSources,
                                                         userDataSource);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
