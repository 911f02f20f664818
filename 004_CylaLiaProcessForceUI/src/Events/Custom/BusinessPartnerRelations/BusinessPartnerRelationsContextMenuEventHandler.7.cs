/*
 * After a context-menu click on the business partner relations form, asks MatrixContextMenuManager
 * which entry was chosen and hands it to the model stored for the parent form. Add appends a
 * relation, and Delete removes the one at the clicked matrix row. A form in OK mode is then moved
 * to update mode so it shows unsaved changes.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent("DORBEFEN_BPRel")]

    class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is checked or cancelled before the click.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            var menuEventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);
            if (menuEventType == MatrixContextMenuManager.ContextMenuEventType.Add || menuEventType == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {

                // The model is stored in FormDataHolder under the key "manager" for the parent
                // form's id, so the form that raised the menu event and its parent share one
                // model.
                var manager = Core.UI.Tools.FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                // Read for both actions but used only by Delete.
                int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);
                switch (menuEventType)
                {
                    case MatrixContextMenuManager.ContextMenuEventType.Add:
                        manager.AddBusinessPartnerRelation();
                        break;

                    case MatrixContextMenuManager.ContextMenuEventType.Delete:
                        manager.DeleteBusinessPartnerRelation(rowNo);
                        break;
                }

                // Only OK mode is switched. Add or other modes are left as they are.
                if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }

            }
        }
    }
}
