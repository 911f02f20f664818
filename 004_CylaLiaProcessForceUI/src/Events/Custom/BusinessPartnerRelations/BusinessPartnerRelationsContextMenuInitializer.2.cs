/*
 * Sets up the matrix context menu when the user right-clicks the business partner relations form.
 * For the item "iprBPRel" it first makes sure the shared matrix collection is initialized. It then
 * hands the application's menu item "1280" to the context-menu manager to build the menu. The
 * click handler for this form later reads the add or delete events raised from that menu.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.BusinessPartnerRelations
{
    [EnableEvent(BusinessPartnerRelationsForm.FormType)]
    class BusinessPartnerRelationsContextMenuInitializer: ApplicationRightClickEvent

    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Both the form type and the item id must match, so right-clicks on other items or
                // other forms leave the menu as it is.
                if (formTypeEx == BusinessPartnerRelationsForm.FormType && eventInfo.ItemUID == "iprBPRel")
                {
                    // The collection is set up on the first qualifying right-click and reused
                    // afterwards, guarded by the manager's flag.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }

                    SAPbouiCOM.MenuItem addMenu = ConnectionHolder.Application.Menus.Item("1280");
                    // The menu item is passed by reference, so the manager may replace the
                    // reference it was given.
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref addMenu);

                }
            }
            catch(Exception ex)
            {
                throw;
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                // Unlike the before hook, this checks only the form type and not the item id.
                if (formTypeEx == BusinessPartnerRelationsForm.FormType)
                {
                    SAPbouiCOM.MenuItem addMenu = ConnectionHolder.Application.Menus.Item("1280");
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
