/*
 * Handles right-clicks on the DORBEFEN_CalTemplate form. Before the menu opens, it sets up matrix
 * context-menu entries for the three matrices through MatrixContextMenuManager. When the form is
 * in OK mode, it also appends a translated "TCL_Dplcte" entry under menu 1280. After the click, it
 * removes that entry again, so each right-click adds it afresh instead of piling up copies.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            if (formTypeEx == "DORBEFEN_CalTemplate")
            {
                if (eventInfo.ItemUID == "WrkHrsMtx" || eventInfo.ItemUID == "WrkHExMtx" || eventInfo.ItemUID == "HolidsMtx")
                {
                    // The shared matrix collection is built only on the first right-click; later
                    // clicks reuse it.
                    if (!MatrixContextMenuManager.IsMatrixCollectionInitialized) { MatrixContextMenuManager.InitializeMatrixCollection(); }
                    var contextMenu = ConnectionHolder.Application.Menus.Item("1280");
                    MatrixContextMenuManager.InitializeContextMenu(formTypeEx, eventInfo, ref contextMenu);
                }
                try
                {
                    // The duplicate entry is offered only in OK mode, and other modes add nothing.
                    if (eventInfo.CurrentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                    {
                        var parentMenuItem = ConnectionHolder.Application.Menus.Item("1280"); //Data
                        SAPbouiCOM.MenuCreationParams menuPars = ConnectionHolder.Application.CreateObject(SAPbouiCOM.BoCreatableObjectType.cot_MenuCreationParams);
                        menuPars.Type = SAPbouiCOM.BoMenuType.mt_STRING;
                        menuPars.UniqueID = "TCL_Dplcte";
                        menuPars.String = CylaLia.Core.Translations.Translation.GetTranslatedMessage(@"DORBEFEN_CalendarTemplate_Duplicate");
                        // Count + 1 puts the entry after the existing submenus, so with 5 present
                        // it goes to position 6.
                        menuPars.Position = parentMenuItem.SubMenus.Count + 1;
                        menuPars.Enabled = true;
                        parentMenuItem.SubMenus.AddEx(menuPars);
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// This runs without checking formTypeEx, so cleanup happens for any form.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var parentMenuItem = ConnectionHolder.Application.Menus.Item("1280"); //Data
                // The entry may be absent because it was never added or adding failed, so it is
                // removed only if it exists.
                if (parentMenuItem.SubMenus.Exists("TCL_Dplcte"))
                {
                    parentMenuItem.SubMenus.RemoveEx("TCL_Dplcte");
                }
            }
            catch { }
        }
    }
}
