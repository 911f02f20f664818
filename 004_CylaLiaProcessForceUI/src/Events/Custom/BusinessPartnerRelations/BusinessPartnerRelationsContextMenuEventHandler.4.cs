namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;

    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Both handlers are bound to the same form type, so the menu entries added by the initializer
    /// are handled here.
    /// </summary>
    [EnableEvent("DORBEFEN_BPRel")]
    internal class BusinessPartnerRelationsContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Handles what the program should do before initializing or handling the default context menu event.
        /// </summary>
        /// <param name="menuEvent">The context menu event sent by SBO</param>
        /// <param name="BubbleEvent"><see langword="true"/> if the default events should be handled after default context menu event, <see langword="false"/> if default context menu event should be cancelled</param>
        [Log]
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        /// <summary>
        /// Handles what the program should do after or instead the default context menu event.
        /// </summary>
        /// <param name="menuEvent">The context menu event sent by SBO</param>
        /// <param name="BubbleEvent"><see langword="true"/> if the default events should be handled after default context menu event, <see langword="false"/> if default context menu event should be cancelled</param>
        [Log]
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // Only Add and Delete are acted on; any other menu event falls through the switch with
            // no effect.
            MatrixContextMenuManager.ContextMenuEventType type = MatrixContextMenuManager.GetContextMenuEventType(menuEvent);

            switch (type)
            {
                case MatrixContextMenuManager.ContextMenuEventType.Add:
                {
                    // The model is looked up under the parent form's ID, not this form's, so the
                    // parent must have registered its "manager" resource before the menu is used.
                    IBusinessPartnerRelationsModel businessPartnerRelationsModel = FormDataHolder.GetResource(
                            BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm),
                            "manager") as IBusinessPartnerRelationsModel;

                    int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                    // A new relation is added through the model rather than as a matrix row, so
                    // the row number read just above is not used here.
                    businessPartnerRelationsModel.AddBusinessPartnerRelation();

                    // Only OK mode is switched; in add or update mode the form already saves its
                    // changes, so the mode is left as it is.
                    if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                    {
                        // Moving to update mode lets the user save the added or deleted row.
                        menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                break;
                case MatrixContextMenuManager.ContextMenuEventType.Delete:
                {
                        IBusinessPartnerRelationsModel businessPartnerRelationsModel = FormDataHolder.GetResource(
                            BusinessPartnerRelationsForm.GetParentFormId(menuEvent.CurrentForm),
                            "manager") as IBusinessPartnerRelationsModel;

                        int rowNo = MatrixContextMenuManager.GetMatrixRowNo(menuEvent);

                        // The row number comes from the clicked matrix row and selects which
                        // relation the model removes.
                        businessPartnerRelationsModel.DeleteBusinessPartnerRelation(rowNo);

                        if (menuEvent.CurrentForm.Mode == BoFormMode.fm_OK_MODE)
                        {
                            menuEvent.CurrentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                        }
                }
                break;
            }
        }
    }
}
