/*
 * Reacts to SAP Business One application-wide events for the add-on. Company change, server
 * termination and shutdown all end the process, choosing between a Windows Forms exit and an
 * immediate process exit depending on whether a message loop is running. A language change reloads
 * the translation sets keyed by the new language's enum name, sets up the menus again,
 * retranslates choose-from-list fields for two tables and refreshes the status-bar handler's
 * static message strings. The font-change handler sets a fixed group of menu items from a general
 * setting and, for a real font change, has each registered form event handler recompute its resize
 * information through reflection.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using SAPbobsCOM;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            // MessageLoop is true only when a Windows Forms message loop runs on the current
            // thread. In that case Application.Exit closes the loop so the host can return
            // normally; otherwise the process ends at once with exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                // WinForms app
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                // Console app
                System.Environment.Exit(1);
            }
        }
        public override void OnLanguageChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // Language is an integer. Casting it to BoSuppLangs and taking the enum name gives
                // the string key passed to all three translation loaders, so a value with no named
                // member yields its digits instead.
                BoSuppLangs language = (BoSuppLangs)application.Language;
                string languageStr = language.ToString();
                Core.Translations.Translation.LoadMessageTranslations(languageStr);
                Core.Translations.Translation.LoadCFLTranslations(languageStr);
                Core.Translations.Translation.LoadSAPTranslations(languageStr);

                var mm = new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                Helpers.SapMenuInitializer.SetProductionMenu();
                Helpers.SapMenuInitializer.SetResourcesMenu();
                Helpers.SapMenuInitializer.SetMrpMenu();
                API.Tools.AppEngine.AppEngineManager.SetAEMenu();
                var ChooseFromListTranslator = new Helpers.ChooseFromListTranslator("@DORBEFEN_OBOM");
                // The DI company is fetched from the UI connection for each call, and the same
                // translation runs for both tables named in the constructors.
                ChooseFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(),
                    application.Language);
                var ChooseFromListTranslatorOperationSteps = new Helpers.ChooseFromListTranslator("@DORBEFEN_OMOR");
                ChooseFromListTranslatorOperationSteps.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(),
                    application.Language);

                try
                {
                    // Any exception here is swallowed, so a failure in the UDO menu translation
                    // does not stop the status-bar messages below from being set.
                    Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }

                // These static strings are read after the three translation loads above.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage =
                    Core.Translations.Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage =
                    Core.Translations.Translation.GetTranslatedMessage(
                        "CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged =
                    Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");


            }
            catch (Exception ex)
            {
                // The error is registered first and then rethrown wrapped, with the original kept
                // as the inner exception.
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }
        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // Same exit rule as OnCompanyChange.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                // WinForms app
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                // Console app
                System.Environment.Exit(1);
            }

        }
        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // Same exit rule as OnCompanyChange.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                // WinForms app
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                // Console app
                System.Environment.Exit(1);
            }

        }
        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // All six menu items share one enabled flag from general settings. This step runs for
            // every event type the method receives, not only font changes.
            ConnectionHolder.Application.Menus.Item("43542").Enabled =
                API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled =
                API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled =
                API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled =
                API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled =
                API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled =
                API.Configuration.GeneralSettings.IsProductionMenuEnabled;

            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
            {
                InitializeFormsResizeOnFontChange();
            }
        }
        private void InitializeFormsResizeOnFontChange()
        {
            // Each form type with a registered item event yields its handler instance. Reflection
            // looks for a public method named InitializeFormResizeInfo and invokes it with no
            // arguments, so handlers without that method are skipped.
            Core.UI.UIInitializator.ItemEventRegister.GetProperEventFormTypes().ForEach((string formType) =>
            {
                Core.UI.Events.IApplicationItemEvent eventProcessorInstance =
                    Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(formType);

                var method = eventProcessorInstance.GetType().GetMethod("InitializeFormResizeInfo");
                if (method != null)
                {
                    method.Invoke(eventProcessorInstance, null);
                }

            });
        }
    }
}
