/*
 * Reacts to the Add and Delete entries chosen from the relations matrix context menu by changing
 * the relations model and marking the form as changed. The model is fetched from FormDataHolder
 * under the parent form's id and the key "manager", so it must be stored there before the menu is
 * used. The row number comes from the menu event. Other menu events pass through with no effect.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is checked or cancelled before the menu action runs.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var eventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            if (eventType == MatrixContextMenuManager.ContextMenuEventType.Add ||
                eventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                // The model is keyed by the parent form's id, not by the current form's id.
                var businessPartnerRelationsModel = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                var rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                switch (eventType)
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        businessPartnerRelationsModel.AddBusinessPartnerRelation();
                        break;
                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        businessPartnerRelationsModel.DeleteBusinessPartnerRelation(rowNo);
                        break;
                }
                // Moving an unchanged form from OK mode to update mode lets the user save the
                // added or removed row; forms in any other mode are left as they are.
                if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                }
            }
        }
    }
}
