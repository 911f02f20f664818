/*
 * Handles context menu clicks on the form bound by the EnableEvent attribute. Matrix add and
 * delete clicks go to MatrixContextMenuManager with a new calendar template document, and the
 * context menu is then disposed. The TCL_Dplcte menu copies the shown template into a new record
 * with blank code and name, then removes that menu entry. For menus 1281 and 1282, the before
 * handler stores the form in mForm, and the after handler uses it to focus CodeTbx.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Calendars.CalendarTemplate;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Calendars.CalendarTemplate
{
    [EnableEvent("DORBEFEN_CalTemplate")]
    class CalendarTemplateContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent,
          bool BubbleEvent)
        {
            // The form is saved here so that OnMenuClickAfter can focus a field on it for the same
            // menu IDs.
            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                mForm = menuEvent.CurrentForm;
            }
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
            {
                MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                ObjectTypes.CalendarTemplate) as ICalendarTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            else if
                    (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
            {
                MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument(string.Empty,
                ObjectTypes.CalendarTemplate) as ICalendarTemplate);
                MatrixContextMenuManager.DisposeContextMenu(menuEvent);
            }
            // This is a separate if, not an else, so it is checked after any matrix add or delete
            // handling.
            if (menuEvent.MenuUID == "TCL_Dplcte")
            {
                var aForm = menuEvent.CurrentForm;
                // The copy and the menu cleanup in finally happen only in OK mode; in any other
                // mode the TCL_Dplcte entry stays in the menu.
                if (aForm.Mode == BoFormMode.fm_OK_MODE)
                {
                    try
                    {
                        ICalendarTemplate calendarTemplate = (dynamic)UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.CalendarTemplate);
                        (calendarTemplate as UIUDOBean).LoadFromForm(aForm);

                        // Code and name are blanked so the copy keeps every other value but must
                        // get a new identity.
                        calendarTemplate.U_TemplateCode = "";
                        calendarTemplate.U_TemplateName = "";

                        // Values were read into the bean before the mode change, so LoadToForm can
                        // refill the form once it is in add mode.
                        aForm.Mode = BoFormMode.fm_FIND_MODE;
                        aForm.Mode = BoFormMode.fm_ADD_MODE;

                        (calendarTemplate as UIUDOBean).LoadToForm(aForm);
                    }
                    finally
                    {
                        // The entry is removed even if the copy throws, and any failure while
                        // removing it is ignored.
                        try
                        {
                            MenuItem menuItem = ConnectionHolder.Application.Menus.Item("1280");
                            if (menuItem.SubMenus.Exists("TCL_Dplcte"))
                            {
                                menuItem.SubMenus.RemoveEx("TCL_Dplcte");
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            if (menuEvent.MenuUID == "1281" || menuEvent.MenuUID == "1282")
            {
                // mForm is the form saved by OnMenuClickBefore.
                FormTools.SetFocusOnEditTextItem(mForm, "CodeTbx");
            }
        }
    }
}
