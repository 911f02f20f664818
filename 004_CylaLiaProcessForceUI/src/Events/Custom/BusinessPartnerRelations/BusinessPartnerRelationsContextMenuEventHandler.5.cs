/*
 * Reacts to the Add and Delete entries of the matrix context menu after the client has handled the
 * click, on the form type named in the attribute. It fetches the relations model stored under the
 * key "manager" for the parent form and passes the action on to it. It then moves the form from OK
 * mode into update mode so that the change can be saved. The right-click initializer builds the
 * menu that these clicks come from.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database.Enums;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            MatrixContextMenuManager.ContextMenuEventType contextMenuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);

            // Any other menu entry returns before the model lookup, so unrelated clicks never
            // touch the form data.
            if (contextMenuEventType != MatrixContextMenuManager.ContextMenuEventType.Add && contextMenuEventType != MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                return;
            }

            // The resource key is the parent form's id, not the current form's, so the model used
            // here is the one held for the parent form.
            IBusinessPartnerRelationsModel relationModel = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;

            // The row number is read in both cases, but only Delete uses it. Add takes no
            // position.
            int rowIndex = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

            switch (contextMenuEventType)
            {
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                    relationModel.AddBusinessPartnerRelation();
                    break;
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                    relationModel.DeleteBusinessPartnerRelation(rowIndex);
                    break;
                default:
                    break;
            }

            // Only OK mode is switched. Update mode marks the form as changed, and other modes
            // such as add or find are left as they are.
            if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
            {
                menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
            }
        }
    }
}
