/*
 * Handles SAP item events for the forms named in EnableEvent, and only two handlers act. The
 * data-source handler records each event through the shared SAPEventHelper singleton, keyed by
 * form UID. The edit-report handler reads that record back. If the tracked form was in add or
 * update mode, it stores navigation parameters, sends ESC, clicks item "2" on the tracked form and
 * then opens a navigation menu.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Menus.Navigation.SAP;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Menus.Custom.Production;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Records the event under FormUID so that OnEditReportBefore can later look it up with
            // the same UID.
            SAPEventHelper.GetInstance().TrackFormChange(FormUID, itemEvent);
        }

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnEditReportAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnEditReportBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = SboApp.Forms.Item(FormUID);
            CylaLia.Core.UI.Events.PItemEvent oldEvent = SAPEventHelper.GetInstance().GetObjectChange(FormUID);
            if (oldEvent == null)
            {
                PFExceptionHelper.RaiseUIException("@CT_MES_NO_OBJECT_CHANGE_SELECTED");
            }

            // In any other form mode the handler does nothing.
            if (oldEvent.FormMode == (int)BoFormMode.fm_UPDATE_MODE || oldEvent.FormMode == (int)BoFormMode.fm_ADD_MODE)
            {
                NavigationMenuBuilder navigationMenuBuilder = new NavigationMenuBuilder();
                // MenuUID is used as a format string that takes the event's FormUID.
                var menu = navigationMenuBuilder.BuildWithoutModal(string.Format(navigationMenuBuilder.MenuUID, itemEvent.FormUID), false);
                Dictionary<NavigationParameter, object> parameters = NavigationParameterHelpers.ParseRawEvent(SAPEventHelper.GetInstance().GetStoredEvent(itemEvent.FormUID));
                // These fixed values overwrite the entry and type from the parsed stored event.
                parameters[NavigationParameter.ObjectEntry] = "-1";
                parameters[NavigationParameter.ObjectType] = "50";
                // The parameters are stored before the key press, the click and menu.Execute, so
                // they are already in place when the menu runs.
                NavigationProvider.StoreNavigationParameters(parameters.CreateParameterString());
                SendKeys.SendWait("{ESC}");
                if (oldEvent != null)
                {
                    // The form is found by the tracked event's form type and type count, not by
                    // the current FormUID.
                    SboApp.Forms.GetFormByTypeAndCount(oldEvent.FormType, oldEvent.FormTypeCount).Items.Item("2").Click();
                }
                menu.Execute(null);
            }
        }
    }
}
