/*
 * After a context menu click on the DORBEFEN_BPRel form, the handler asks MatrixContextMenuManager
 * which matrix action the click stands for and passes Add or Delete on to the business partner
 * relations model. The model is looked up in FormDataHolder under the key "manager" for the parent
 * form, so it has to be stored there before the menu is used. The before-click hook does nothing.
 */
using SAPbouiCOM;

using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    /// <summary>
    /// Handles context menu clicks on the DORBEFEN_BPRel form once the client has already processed
    /// the click.
    /// </summary>
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            #region User code

            MatrixContextMenuManager.ContextMenuEventType eventType;
            eventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            // Only Add and Delete reach the model; any other menu event leaves the form and its
            // data untouched.
            if (eventType == MatrixContextMenuManager.ContextMenuEventType.Add || eventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // The model comes from the parent form's id rather than the current form's; the as
                // cast gives null when the stored resource is of another type.
                var model = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                // The row number is read for both actions, but only Delete uses it.
                int eventRowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                switch (eventType)
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        model.AddBusinessPartnerRelation();
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        model.DeleteBusinessPartnerRelation(eventRowNo);
                        break;
                }

                // Only OK mode is switched, so the added or removed row counts as an unsaved edit;
                // Add and Find modes keep their mode.
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
            }
            #endregion
        }


    }
}
