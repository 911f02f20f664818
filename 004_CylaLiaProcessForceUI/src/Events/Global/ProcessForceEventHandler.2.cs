/*
 * Handles application-wide events raised by the SAP Business One UI. On company change, server
 * termination and shutdown it ends the add-on, letting a running WinForms message loop close or
 * else terminating the process. On language change it reloads translations for the new language,
 * rebuilds menus, retranslates choose-from-list fields of two tables and refreshes the status bar
 * handler's messages. On font change it re-applies the enabled state of six menu entries and, only
 * for the font-changed event type, asks every registered form handler to recompute its resize info
 * via reflection.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Windows.Forms;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.Core.UI.UIInitializator;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        /// <summary>
        /// The application object given here is kept by the base class and read back as the
        /// application field in OnLanguageChange.
        /// </summary>
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application) { }

        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            try
            {
                // MessageLoop is true only when a WinForms loop runs on this thread; Exit then
                // lets it close its forms and return, while without a loop the process is ended
                // directly with exit code 1.
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    Environment.Exit(1);
                }

            }
            catch (Exception) { throw; }
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {

                // The numeric UI language is cast to BoSuppLangs and the enum member's name
                // becomes the code passed to all three loaders; a value with no named member would
                // yield its digits instead.
                BoSuppLangs suppLang = (BoSuppLangs)application.Language;
                string languageCode = suppLang.ToString();
                Translation.LoadMessageTranslations(languageCode);
                Translation.LoadCFLTranslations(languageCode);
                Translation.LoadSAPTranslations(languageCode);
            
                MenuManager productionMenu = new MenuManager("UI/Menu/menu.xml", application,"DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();

                // Each translator is built for one table and given the DI company obtained from
                // the UI application plus the current language; the two calls differ only in the
                // table name.
                ChooseFromListTranslator obom = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                obom.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                var omor = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                omor.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                // A failure in the UDO menu translation is swallowed here, so the status bar
                // messages below still update and the outer catch is not reached.
                try
                {
                    CylaLia.ProcessForce.Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch { }

                // These static message fields are reassigned after the translations above are
                // reloaded, so messages the status bar handler shows later use the new language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }

            catch (Exception ex)
            {
                // The error is registered first, then rethrown with the original kept as inner
                // exception and its message appended to a fixed prefix.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

      

        /// <summary>
        /// Same exit logic as OnCompanyChange: leave the message loop if one runs, otherwise exit
        /// the process with code 1.
        /// </summary>
        public override void OnServerTerminition(BoAppEventTypes EventType)
        {
            try
            {
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    Environment.Exit(1);
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Shutdown ends the add-on the same way as company change and server termination.
        /// </summary>
        public override void OnShutDown(BoAppEventTypes EventType)
        {
            try
            {
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    Environment.Exit(1);
                }
            }
            catch (Exception) { throw; }
        }
        /// <summary>
        /// Zmiana czcionki systemu - zmiana skali
        /// </summary>
        /// <param name="EventType"></param>
        public override void OnFontChange(BoAppEventTypes EventType)
        {
            try
            {
                // All six entries get the same GeneralSettings.IsProductionMenuEnabled value, and
                // this runs for every event type routed here, not only font changes.
                ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;

                // Form resize data is recomputed only when the event type is aet_FontChanged.
                if (EventType == BoAppEventTypes.aet_FontChanged) InitializeFormsResizeOnFontChange();
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// For each form type from ItemEventRegister, fetches its handler and looks up a public
        /// method named InitializeFormResizeInfo; handlers lacking it are skipped, the rest are
        /// invoked with no arguments.
        /// </summary>
        private void InitializeFormsResizeOnFontChange()
        {
            ItemEventRegister.GetProperEventFormTypes().ForEach(
                formType =>
                {
                    var formTypeHandler = ItemEventRegister.GetProperEvent(formType);
                    MethodInfo formResetMethodInfo = formTypeHandler.GetType().GetMethod("InitializeFormResizeInfo");
                    if (formResetMethodInfo != null) formResetMethodInfo.Invoke(formTypeHandler, null);
                }
            );
        }
    }
}
