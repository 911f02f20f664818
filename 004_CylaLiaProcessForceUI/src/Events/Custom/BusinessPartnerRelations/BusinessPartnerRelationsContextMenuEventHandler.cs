/*
 * After a context-menu click on the relations form, MatrixContextMenuManager classifies the click,
 * and only Add or Delete entries are acted on; all others fall through unchanged. For those two,
 * the shared model registered for the parent form is fetched from FormDataHolder, told to add a
 * relation or delete the clicked row, and the form is then moved out of OK mode.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{

    using CylaLia.Core.UI.Attributes;

    using CylaLia.Core.UI.Events;

    using CylaLia.Core.UI.Forms.Interfaces;
    using CylaLia.Core.UI.Tools;

    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            MatrixContextMenuManager.ContextMenuEventType eventType = MatrixContextMenuManager
                .GetContextMenuEventType(menuEvent);

            if (eventType == MatrixContextMenuManager.ContextMenuEventType.Add || eventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // The model is looked up by the parent form's id under the key "manager", not by
                // the current form, so it must have been stored there beforehand.
                IBusinessPartnerRelationsModel modelInterface = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                // The row number is read for both entries but only Delete uses it; Add takes no
                // position.
                int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);


                switch (eventType)
                {

                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        modelInterface.AddBusinessPartnerRelation();
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        modelInterface.DeleteBusinessPartnerRelation(rowNo);
                        break;

                }

                // The form goes to update mode only from OK mode, which marks the matrix edit as a
                // pending change; any other mode is left as it is.
                if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }

}
