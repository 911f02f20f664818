/*
 * Reacts to application-wide events from the SAP Business One client. Company change, server
 * termination and shutdown all end the program. A language change reloads the translation tables,
 * rebuilds menus and choose-from-list captions, and refreshes the status-bar handler's cached
 * messages. A font change reapplies menu enablement from GeneralSettings and, for an actual font
 * change, asks each registered form event handler that offers it to recompute its resize info. The
 * SAP application object passed to the constructor is handed to the base class, which exposes it
 * as `application`.
 */
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Global;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu;
using SAPbouiCOM;
using System;
using SAPbobsCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            // When a Windows Forms message loop runs on this thread, Exit ends it so the program
            // returns normally; with no loop, Environment.Exit(1) ends the process at once with
            // exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(1);
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The numeric language value is cast to BoSuppLangs, and its enum member name
                // becomes the key passed to each translation loader below.
                string language = ((BoSuppLangs)application.Language).ToString();
                // Loading comes first so that GetTranslatedMessage at the end returns text in the
                // new language.
                Translation.LoadMessageTranslations(language);
                Translation.LoadCFLTranslations(language);
                Translation.LoadSAPTranslations(language);
                // The instance is not kept, so all of its work happens in the constructor.
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();
                // Each translator gets its own DI company handle and the client's current
                // language.
                var bomChooseFromListTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                bomChooseFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                var bomOperChooseFromListTranslator = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                bomOperChooseFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                // A failure in the UDO menu translation is swallowed, so the remaining steps still
                // run.
                try
                {
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch { }
                // These static strings are cached copies and change only when this handler runs
                // again.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is logged through ExceptionHandler, then rethrown wrapped with the
                // original as inner exception, so the caller still sees it.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        public override void OnServerTerminition(BoAppEventTypes EventType)
        {
            // Same exit path as OnCompanyChange.
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(1);
        }

        public override void OnShutDown(BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(1);
        }

        public override void OnFontChange(BoAppEventTypes EventType)
        {
            // All six menu entries get the same enabled state from GeneralSettings, and this runs
            // for every event routed here, not only font changes.
            ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;
            if (EventType == BoAppEventTypes.aet_FontChanged)
            {
                InitializeFormsResizeOnFontChange();
            }
        }

        private void InitializeFormsResizeOnFontChange()
        {
            // Walks the form types registered with ItemEventRegister and fetches the handler for
            // each.
            ItemEventRegister.GetProperEventFormTypes().ForEach((string formType) =>
            {
                IApplicationItemEvent itemEvent = ItemEventRegister.GetProperEvent(formType);

                // The method is found by name through reflection, so only handlers that declare a
                // public InitializeFormResizeInfo are resized, and since it is invoked with no
                // arguments it must take none.
                var method = itemEvent.GetType().GetMethod("InitializeFormResizeInfo");
                if (method != null)
                {
                    method.Invoke(itemEvent, null);
                }
            }
                    );
        }
    }
}
