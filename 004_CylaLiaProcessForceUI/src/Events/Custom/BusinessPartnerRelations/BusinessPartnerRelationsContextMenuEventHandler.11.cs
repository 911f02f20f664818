/*
 * Turns add and delete clicks in a matrix context menu on the business partner relations form into
 * changes on the relations model that belongs to its parent form. MatrixContextMenuManager
 * classifies the click, the model is found in FormDataHolder under the "manager" key, and after
 * the change the form leaves OK mode so it shows as edited. The before-click hook does nothing.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Interfaces;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
            {
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    // The model is stored per parent form, so it is looked up with the parent's id
                    // rather than the current form's.
                    var model = (
                        Core.UI.Tools.FormDataHolder.GetResource(
                            BusinessPartnerRelationsForm.GetParentFormId(
                                menuEvent.CurrentForm), 
                                "manager") as IBusinessPartnerRelationsModel);
                    // Read for both cases but only used by Delete.
                    int row = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                    switch (MatrixContextMenuManager.GetContextMenuEventType(menuEvent))
                    {
                        case MatrixContextMenuManager.ContextMenuEventType.Add:
                            model.AddBusinessPartnerRelation();
                            break;
                        case MatrixContextMenuManager.ContextMenuEventType.Delete:
                            model.DeleteBusinessPartnerRelation(row);
                            break;
                    }
                    // Only OK mode is switched to update mode; add or find mode stays as it is.
                    if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                        menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    break;
            }
        }
    }
}
