/*
 * Builds the right-click menu for the calendar template form. On one of its three matrices, it
 * initializes MatrixContextMenuManager's shared matrix collection once and lets the manager fill
 * the row entries of menu "1280". When the form is in OK mode, a translated "TCL_Dplcte" duplicate
 * entry is appended to the same menu; CalendarTemplateContextMenuEventHandler acts on it. After
 * the right-click, the entry is removed if it exists. All menu errors in the add and remove steps
 * are swallowed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {

            if (formTypeEx == "DORBEFEN_CalTemplate")
            {
                // Only these three matrices get row context-menu entries.
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The collection is shared manager state, so it is initialized on the first
                    // right-click only and reused afterwards.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized)
                    {
                        MatrixContextMenuManager.InitializeMatrixCollection();
                    }
                    var contextMenu = ConnectionHolder.Application.Menus.Item("1280"); //Right click menu
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                }

                // This check is outside the matrix test, so the duplicate entry is added for a
                // right-click on any item of the form.
                try
                {
                    if (eventInfo.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        SAPbouiCOM.MenuItem duplicateMenu = ConnectionHolder.Application.Menus.Item("1280");
                        SAPbouiCOM.MenuCreationParams params_ = ((SAPbouiCOM.MenuCreationParams)(ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams)));
                        params_.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                        params_.UniqueID = "TCL_Dplcte";
                        params_.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_CalendarTemplate_Duplicate");
                        // Count + 1 puts the entry last; with 4 existing sub-menus, Position is 5.
                        params_.Position = duplicateMenu.SubMenus.Count + 1;
                        params_.Enabled = true;

                        duplicateMenu.SubMenus.AddEx(params_);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// The form type is not checked here; the entry is removed from menu "1280" whenever it
        /// exists.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                SAPbouiCOM.MenuItem duplicateMenu = ConnectionHolder.Application.Menus.Item("1280");
                if (duplicateMenu.SubMenus.Exists("TCL_Dplcte"))
                {
                    duplicateMenu.SubMenus.RemoveEx("TCL_Dplcte");
                }
            }
            catch { }
        }
    }
}
