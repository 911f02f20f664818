/*
 * Handles right-clicks on the team form. Before the menu opens, it prepares FormDataDuplicator for
 * the form and, for clicks on the member matrix, builds that matrix's context menu on application
 * menu "1280". After the click, it disposes the duplicator state for the form type. Both handlers
 * pass ErrorHandlerException through and wrap any other exception.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Forms.GUID;
using CylaLia.Core.Services.Interfaces;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.TargetAttributes;
using CylaLia.Core.UI.Exceptions;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Translation;
using CylaLia.ProcessForce.Packages.Team;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Team
{
    [EnableEvent("DORBEFEN_Team")]
    class TeamContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {

                if(formTypeEx == "DORBEFEN_Team")
                {
                    Form form = eventInfo.CurrentForm;
                    // This runs on every right-click on this form, not only on the matrix.
                    FormDataDuplicator.Initialize(form);
                    if (eventInfo.ItemUID == "teamMemMtx")
                    {

                        // The matrix collection is built lazily, on the first right-click on the
                        // member matrix.
                        if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                        {
                            MatrixContextMenuManager.InitializeMatrixCollection();
                        }
                       
                        var _menuItem = ConnectionHolder.Application.Menus.Item("1280");
                        // The menu item is passed by reference, so InitializeContextMenu may
                        // replace it.
                        MatrixContextMenuManager.InitializeContextMenu(form.TypeEx, eventInfo, ref _menuItem);


                    }
                }
            }
            catch (ErrorHandlerException)
            {

                // Errors that are already wrapped are rethrown unchanged so they are not wrapped
                // twice.
                throw;
            }
            catch (Exception e)
            {

                throw ErrorHandlerException.GetCTErrorHandlerException(e, LocalizationKeys.UnhandledApplicationEvent, eventInfo.GetName());
            }
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                if(formTypeEx == "DORBEFEN_Team")
                {
                    Form form = eventInfo.CurrentForm;
                    // The state is disposed by form type, which pairs with Initialize(form) in the
                    // before-handler.
                    FormDataDuplicator.Dispose(formTypeEx);
                }
            }
            catch (ErrorHandlerException)
            {

                throw;
            }
            catch (Exception e)
            {

                throw ErrorHandlerException.GetCTErrorHandlerException(e, LocalizationKeys.UnhandledApplicationEvent, eventInfo.GetName());
            }
        }
    }
}
