/*
 * Reacts to application-wide client events for the add-on. Company change, server termination and
 * shutdown all end the process. A language change reloads translations, rebuilds the add-on menus
 * and refreshes the static status-bar messages. A font event re-applies the enabled state of
 * several menu entries from the general settings and, on an actual font change, asks each
 * registered form event handler to recompute its resize data through reflection.
 */
using System.Reflection;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Tools.License;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.Core.Bootstrap;
using CylaLia.ProcessForce.API.Tasks;
using CylaLia.ProcessForce.Tools.CurrentDate;
using CylaLia.ProcessForce.API;
using CylaLia.License.Client;
using System.Windows.Forms;
using CylaLia.ProcessForce.UI.Events.Register.MRP.Tasks;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application){}

        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            // If a Windows Forms message loop runs on this thread, Application.Exit ends it;
            // otherwise Environment.Exit stops the process at once with exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else System.Environment.Exit(1);
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                #region Menu loading

                // The client's numeric language is cast to BoSuppLangs, and the enum name becomes
                // the key for all three translation loads; a value not defined in the enum would
                // give its digits as the key.
                BoSuppLangs boSuppLangs = (BoSuppLangs)application.Language;
                string pfLang = boSuppLangs.ToString();
                // The message translations are loaded here, before the status-bar messages at the
                // end of this method read them through GetTranslatedMessage.
                CylaLia.Core.Translations.Translation.LoadMessageTranslations(pfLang);
                CylaLia.Core.Translations.Translation.LoadCFLTranslations(pfLang);
                CylaLia.Core.Translations.Translation.LoadSAPTranslations(pfLang);


                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU",false); // Main Menu
                SapMenuInitializer.SetProductionMenu(); // PRODUCTION MENU & BEHAVIOUR
                SapMenuInitializer.SetResourcesMenu(); // RESOURCES MENU & BEHAVIOUR
                SapMenuInitializer.SetMrpMenu();
                AppEngineManager.SetAEMenu();
                // Both choose-from-list translators use the DI company taken from the UI
                // connection and the current client language.
                new ChooseFromListTranslator("@DORBEFEN_OBOM").TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                new ChooseFromListTranslator("@DORBEFEN_OMOR").TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                try
                {
                    // Any failure in the UDO menu translation is ignored, so the status-bar
                    // messages below are still refreshed.
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }
                #endregion

                //Translations
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage(nameof(ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage));
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage(nameof(ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage));
                // Unlike the two lines above, this message is looked up by a literal key rather
                // than by the property name.
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is logged first, then rethrown wrapped with the original exception
                // kept as the inner exception, so callers still see the failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception($"An error occured while the language was changing: {ex.Message}", ex);
            }
        }

        public override void OnServerTerminition(BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else System.Environment.Exit(1);
        }

        public override void OnShutDown(BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else System.Environment.Exit(1);
        }

        public override void OnFontChange(BoAppEventTypes EventType)
        {
            // These six menu entries follow the production-menu setting on every call, whatever
            // the event type.
            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("43542").Enabled = Configuration.GeneralSettings.IsProductionMenuEnabled;
            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4358").Enabled = Configuration.GeneralSettings.IsProductionMenuEnabled;
            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4371").Enabled = Configuration.GeneralSettings.IsProductionMenuEnabled;
            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4370").Enabled = Configuration.GeneralSettings.IsProductionMenuEnabled;
            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4369").Enabled = Configuration.GeneralSettings.IsProductionMenuEnabled;
            CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4353").Enabled = Configuration.GeneralSettings.IsProductionMenuEnabled;

            if (EventType == BoAppEventTypes.aet_FontChanged)
            {
                // Form resize data is recomputed only for a real font change, not for other event
                // types routed here.
                InitializeFormsResizeOnFontChange();
            }
        }

        private void InitializeFormsResizeOnFontChange()
        {
            // Each registered form type maps to its item event handler; a handler without a public
            // method named InitializeFormResizeInfo is skipped.
            var typesCodes = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEventFormTypes();
            typesCodes.ForEach(formType =>
            {
                var iApplicationItemEvent = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(formType);
                var initializeFormResizeInfo = iApplicationItemEvent.GetType().GetMethod("InitializeFormResizeInfo");
                // Invoke passes no arguments, so the found method must take no parameters;
                // overloads sharing the name would make GetMethod throw AmbiguousMatchException.
                if (initializeFormResizeInfo != null)
                    initializeFormResizeInfo.Invoke(iApplicationItemEvent, null);
            });
        }
    }
}
