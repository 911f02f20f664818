/*
 * Handles item events for forms of type "DORBEFEN_BPRel" and passes edits to a model stored under
 * the "manager" resource of the parent form. Pressing item "1" calls Update on that model. Picking
 * business partners from "CFL_CardCode" gathers their CardCode values and applies them to the
 * chosen row. Before the form closes, it clears the parent form's "ChildFrmID" value.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnersRelationEventHandler : ApplicationItemEvent
    {
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "1")
            {
                // The model is keyed by the parent form's id, not by this form's UID, and the
                // as-cast yields null when nothing matching is stored.
                var manager = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                if (manager != null)
                {
                    manager.Update();
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.CFL_Event.SelectedObjects == null) return;
           
                var cfl = itemEvent.CFL_Event;
                if (cfl.ChooseFromListUID == "CFL_CardCode")
                {
                    var manager = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(itemEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                    var bPs = new List<string>();
                    // Each selected row gives one CardCode, in selection order; for example, three
                    // picked partners produce a three-item list for itemEvent.Row.
                    for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                    {
                        bPs.Add(cfl.SelectedObjects.GetValue("CardCode", i));
                    }
                    manager.UpdateBusinessPartnerRelation(itemEvent.Row, bPs);
                    // Moving from OK mode to update mode marks the form as holding unsaved
                    // changes.
                    if(itemEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        itemEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {           
            // Only events from forms of this type reach the handler.
            return itemEvent.FormTypeEx == "DORBEFEN_BPRel";
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var parentFormUID = itemEvent.CurrentForm.DataSources.UserDataSources.Item("ParentUID").Value.Trim();
            // An empty or whitespace ParentUID means there is no parent form to reset.
            if (!string.IsNullOrWhiteSpace(parentFormUID))
            {
                var ds = (CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(parentFormUID)).DataSources;
                var userds = ds.UserDataSources;
                var u = userds.Item("ChildFrmID");
                u.Value = string.Empty;
                // Releases the COM objects obtained just above.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ds, userds, u);
            }
        }
    }
}
