/*
 * Handles context-menu clicks on the business partner relations form once SAP has processed them;
 * the before-click handler does nothing. MatrixContextMenuManager classifies the click, and only
 * add or delete clicks reach the relations model stored under "manager". That model either adds a
 * relation or deletes the clicked matrix row, and a form in OK mode is then moved to update mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using Diagnostics;
    using Forms.Custom.BusinessPartnerRelations;
    using Helpers;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Any event type other than Add or Delete leaves both the model and the form mode
            // untouched.
            var eventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            if (eventType == MatrixContextMenuManager.ContextMenuEventType.Add
                || eventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // The model is looked up under the id returned by GetParentFormId for the current
                // form, not under the relations form's own id.
                var model =
                    CylaLia.Core.UI.Tools.FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm),
                        "manager") as IBusinessPartnerRelationsModel;

                // The row number is read for both cases but passed on only for Delete.
                var rowNumber = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                switch (eventType)
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        model.AddBusinessPartnerRelation();
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        model.DeleteBusinessPartnerRelation(rowNumber);
                        break;
                }
                // Switching from OK to update mode flags the form as changed so the edit can be
                // saved; forms in any other mode keep it.
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }
}
