/*
 * Reacts to matrix context-menu clicks on the business partner relations form. After an add or
 * delete item fires, it fetches the model stored under "manager" for the parent form and either
 * appends a relation or deletes the one at the clicked row. It then moves the form from OK mode to
 * update mode so it shows pending changes. The before-click hook has an empty body, and both hooks
 * rethrow any exception unchanged.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers.CheckList;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent(BusinessPartnerRelationsForm.FormType)]
    class BusinessPartnerRelationsContextMenuEventHandler: ApplicationContextMenuEvent
    {

        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {

            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            try
            {
                MatrixContextMenuManager.ContextMenuEventType eventType = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);

                // Only add and delete are handled here; any other context-menu event type leaves
                // both the model and the form mode untouched.
                if (eventType is MatrixContextMenuManager.ContextMenuEventType.Add || eventType is MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    // get form information
                    IBusinessPartnerRelationsModel manager = FormDataHolder.GetResource(BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm), "manager") as IBusinessPartnerRelationsModel;
                    
                    // The row number comes from the menu event and is used only by the delete
                    // branch.
                    int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                    // add or remove matrix row 
                    switch (eventType)
                    {
                        case MatrixContextMenuManager.ContextMenuEventType.Add:
                            // The model is resolved by the parent form's id rather than the
                            // current form's, so add and delete act on the data the parent form
                            // holds.
                            manager.AddBusinessPartnerRelation();
                            break;

                        case MatrixContextMenuManager.ContextMenuEventType.Delete:
                            // The model receives the matrix row number exactly as the context-menu
                            // manager reports it.
                            manager.DeleteBusinessPartnerRelation(rowNo);
                            break;
                    }

                    // Only a form in OK mode is switched; a form already in add or update mode
                    // keeps its mode.
                    if (menuEvent.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        menuEvent.CurrentForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }
    }
}
