/*
 * Handles menu clicks on the calendar template form. Clicks on menus 1281 and 1282 remember the
 * form before the click and set focus on CodeTbx after it. Matrix context-menu Add and Delete
 * actions are passed to MatrixContextMenuManager, along with a blank calendar template object, and
 * the context menu is then disposed. The custom "TCL_Dplcte" entry, which
 * CalendarTemplateContextMenuInitializer puts on menu "1280", turns a saved template shown in OK
 * mode into an unsaved copy, and the entry is then removed.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // The form is kept in mField mForm because the after-click branch for the same two
                // menu IDs uses it to focus CodeTbx.
                mForm = menuEvent.CurrentForm;
            }
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                // A blank document created with an empty key gives the manager a typed template
                // object to build the new row with.
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate) as ICalendarTemplate);

                MatrixContextMenuManager.AddRow(menuEvent, udo);
                // The context menu is disposed after each handled Add or Delete action.
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            } else if(MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                var udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate) as ICalendarTemplate);

                MatrixContextMenuManager.DeleteRow(menuEvent, udo);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }

            // Duplication only acts when the form is in OK mode; in any other mode the click
            // changes nothing.
            if (menuEvent.MenuUID == "TCL_Dplcte")
            {
                var currentForm = menuEvent.CurrentForm;

                if (currentForm.Mode == SAPbouiCOM.BoFormMode.fm_OK_MODE)
                {
                    try
                    {
                        ICalendarTemplate calendarTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.dorbefen_udo_CalTemplate);
                        // The lines are read from the form while it still shows the saved record,
                        // before the mode changes below.
                        calendarTemplate.LoadFromForm(currentForm);

                        // The code and name are cleared so the copy has to be added under a new
                        // key.
                        calendarTemplate.U_TemplateCode = "";
                        calendarTemplate.U_TemplateName = "";
                        // Passing through find mode and then add mode puts the form into a
                        // new-document state. Writing the captured data back afterwards fills that
                        // new document with the copied lines.
                        currentForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                        currentForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;

                        calendarTemplate.LoadToForm(currentForm);

                    }
                    finally
                    {
                        // The entry is removed in finally, so it goes away even if the copy fails.
                        // Errors during removal are swallowed.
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

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                FormTools.SetFocusOnEditTextItem(mForm, "CodeTbx");
            }
        }
    }
}
