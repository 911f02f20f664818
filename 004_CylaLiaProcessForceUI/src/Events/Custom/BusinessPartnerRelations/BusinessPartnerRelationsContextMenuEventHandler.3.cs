/*
 * Runs the add or delete action chosen from the business partner relations matrix context menu.
 * After a click, it classifies the menu event, fetches the relations model stored as "manager" for
 * the parent form, and then adds a relation or deletes the clicked row. Finally it moves the form
 * from OK into update mode. Menu events of any other type fall through the outer switch untouched.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing happens before the click, so the click proceeds as it is.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Add:
                case UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete:
                    {
                        // The model is looked up by the parent form's id, not the current form's
                        // own id. The as cast gives null when the stored resource does not
                        // implement the interface.
                        var model = Core.UI.Tools.FormDataHolder
                            .GetResource(UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                        // The row number is read for both cases but is only passed to the delete
                        // call.
                        int currentLineId = CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                        // The event type is read again here to pick which model method runs.
                        switch (CylaLia.ProcessForce.UI.Events.Helpers.MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                        {
                            case UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Add:
                                {
                                    model.AddBusinessPartnerRelation();
                                    break;
                                }
                            case UI.Events.Helpers.MatrixContextMenuManager.ContextMenuEventType.Delete:
                                {
                                    model.DeleteBusinessPartnerRelation(currentLineId);
                                    break;
                                }
                        }

                        // Only OK mode is switched to update mode, which marks the form as changed
                        // after the add or delete. Other modes, such as add mode, are left as they
                        // are.
                        if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        {
                            menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                        break;
                    }
            }
        }
    }
}
