/*
 * Handles application-wide events raised by the host SAP UI application. A company change, server
 * termination or shutdown all end the process through ExitApplication. A language change reloads
 * translations, rebuilds and reapplies the menus, retranslates choose-from-list fields and
 * refreshes the cached status bar messages. A font change sets the enabled state of a fixed set of
 * menu entries from the production-menu setting, and for the font-changed event type it also makes
 * the registered form event objects recompute their resize data.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application)
        {
        }

        #region OnCompanyChange

        public override void OnCompanyChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            ExitApplication();
        }

        #endregion

        #region OnLanguageChange

        public override void OnLanguageChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // The supported-languages enum name, not the numeric code, is the key passed to
                // every translation loader below.
                SAPbobsCOM.BoSuppLangs language = (SAPbobsCOM.BoSuppLangs)application.Language;
                string languageName = language.ToString();

                Translation.LoadMessageTranslations(languageName);
                Translation.LoadCFLTranslations(languageName);
                Translation.LoadSAPTranslations(languageName);

                // The instance is not kept, so any effect comes from its constructor. It runs
                // after the translations are loaded.
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);

                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();

                // Each translator is bound to one user table and uses the DI company from the UI
                // connection plus the current language code.
                ChooseFromListTranslator bomTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                bomTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                ChooseFromListTranslator manufacturingOrderTranslator = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                manufacturingOrderTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                // A failure in the UDO menu translation is swallowed, so it cannot stop the status
                // bar messages below from being refreshed.
                try
                {
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }

                // These static messages are read later by the status bar handler. Reassigning them
                // here makes them follow the newly loaded language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is registered first, then rethrown wrapped with the original as its
                // inner exception, so callers get the prefixed message and the original stack.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        #endregion

        #region OnServerTerminition

        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            ExitApplication();
        }

        #endregion

        #region OnShutDown

        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            ExitApplication();
        }

        #endregion

        #region OnFontChange

        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // Every listed entry gets the same flag: enabled only when the production menu
                // setting is on. This is applied for every event type this handler receives.
                ConnectionHolder.Application.Menus.Item("43542").Enabled = ProcessForce.API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4358").Enabled = ProcessForce.API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4371").Enabled = ProcessForce.API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4370").Enabled = ProcessForce.API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4369").Enabled = ProcessForce.API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4353").Enabled = ProcessForce.API.Configuration.GeneralSettings.IsProductionMenuEnabled;

                // Only the font-changed event type triggers the form resize recalculation.
                if (EventType == SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
                {
                    InitializeFormsResizeOnFontChange();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void InitializeFormsResizeOnFontChange()
        {
            // For each form type with a registered event object, InitializeFormResizeInfo is found
            // by name through reflection. Objects without such a public method get null and are
            // skipped by the null-conditional call.
            CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEventFormTypes().ForEach(i =>
            {
                var eventObject = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(i);
                var methodInfo = eventObject.GetType().GetMethod("InitializeFormResizeInfo");
                methodInfo?.Invoke(eventObject, null);
            });
        }

        #endregion

        private static void ExitApplication()
        {
            // MessageLoop is true only when a Windows Forms loop runs on this thread.
            // Application.Exit then lets it wind down, while Environment.Exit ends the process at
            // once with exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                Environment.Exit(1);
            }
        }
    }
}
