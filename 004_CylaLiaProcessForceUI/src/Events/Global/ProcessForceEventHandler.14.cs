/*
 * Handles application-wide events from the SAPbouiCOM Application. Company change, server
 * termination and shutdown end the process. A language change reloads the translations, rebuilds
 * the menus, re-translates choose-from-list fields and refreshes the status bar messages. A
 * font-related event sets a fixed set of menu entries from the production-menu setting and, for
 * the actual font change, has each registered form event recompute its resize info through
 * reflection. The Application given to the constructor goes to the base class, whose application
 * field the language handler reads.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using SAPbobsCOM;
using System.Reflection;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.ModalForm;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Common.UDT;
using CylaLia.ProcessForce.UI.Forms.Receipt.EditResource;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(Application application) : base(application)
        {
        }

        /// <summary>
        /// If a WinForms message loop runs on the current thread, Application.Exit closes it.
        /// Otherwise Environment.Exit(1) ends the process with exit code 1.
        /// </summary>
        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
            {
                // WinForms app
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                // Console app
                Environment.Exit(1);
            }
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The language number is cast to BoSuppLangs, and the enum name becomes the code
                // for all three translation loads. A number with no matching enum member would
                // give its digits as the name.
                var suppLang = (BoSuppLangs)application.Language;
                var languageCode = suppLang.ToString();
                Translation.LoadMessageTranslations(languageCode);
                Translation.LoadCFLTranslations(languageCode);
                Translation.LoadSAPTranslations(languageCode);
                // This runs after the translations load. The created MenuManager is not stored, so
                // only its constructor's effects matter.
                new MenuManager(@"UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);

                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManager.SetAEMenu();

                // Each translator is built for one table name and given the DI company and the
                // current language number.
                var dictRouteLinesTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                dictRouteLinesTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                var dictOperationTranslator = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                dictOperationTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                // Errors from the UDO menu translation are swallowed, so the status bar messages
                // below are still set.
                try
                {
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }
                // Static message texts on the status bar handler are refreshed from the newly
                // loaded translations. The third key carries a prefix, unlike the first two.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception e)
            {
                // Any failure is registered first, then rethrown wrapped with the original as
                // inner exception, so the caller still sees it.
                ExceptionHandler.RegisterError(e.Message, true, e);
                throw new Exception("An error occured while the language was changing: " + e.Message, e);
            }
        }

        /// <summary>
        /// Exits the same way as on company change.
        /// </summary>
        public override void OnServerTerminition(BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
            {
                // WinForms app
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                // Console app
                Environment.Exit(1);
            }
        }

        public override void OnShutDown(BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
            {
                // WinForms app
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                // Console app
                Environment.Exit(1);
            }
        }

        public override void OnFontChange(BoAppEventTypes EventType)
        {
            // Each listed menu's Enabled flag follows the production-menu setting for every event
            // routed here. The resize step below runs only when the type is aet_FontChanged.
            ConnectionHolder.Application.Menus.Item("43542").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;

            if(EventType == BoAppEventTypes.aet_FontChanged)
            {
                InitializeFormsResizeOnFontChange();
            }

        }

        /// <summary>
        /// For each form type from ItemEventRegister, the event object's public
        /// InitializeFormResizeInfo is looked up by name and invoked with no arguments. Events
        /// without that method are skipped by the null-conditional call.
        /// </summary>
        private void InitializeFormsResizeOnFontChange()
        {
            ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
            {
                var ievent = ItemEventRegister.GetProperEvent(formType);
                var method = ievent.GetType().GetMethod("InitializeFormResizeInfo");
                method?.Invoke(ievent, null);
            });
        }

       
    }
}
