/*
 * Handles application-wide SAP Business One UI events for the add-in. On company change, server
 * termination or shutdown it ends the process. If a Windows Forms message loop is running it
 * leaves that loop, and otherwise it exits with code 1. On a language change it reloads the
 * translations, re-creates and re-translates the menus and choose-from-list fields, then refreshes
 * the status bar handler's cached messages. On a font event it re-applies the production menu
 * setting and, for an actual font change, asks each registered form event to recompute its resize
 * info through reflection.
 */
using System;
using System.Reflection;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application)
        {
        }
        [Log]
        public override void OnCompanyChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // Application.Exit lets a running message loop return normally, while Environment.Exit
            // ends the process at once with exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(1);
        }

        [Log]
        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The UI language number is cast to the DI API language enum, so the enum name,
                // not the number, selects the translation set.
                var LanguageCode = (SAPbobsCOM.BoSuppLangs)application.Language;
                string Language = LanguageCode.ToString();
                Translation.LoadMessageTranslations(Language);
                Translation.LoadCFLTranslations(Language);
                Translation.LoadSAPTranslations(Language);
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();
                ChooseFromListTranslator choibeFromListTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                choibeFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)(application.Company.GetDICompany()), application.Language);
                ChooseFromListTranslator choibeFromListTranslator2 = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                choibeFromListTranslator2.TranslateChooseFromListFields((SAPbobsCOM.Company)(application.Company.GetDICompany()), application.Language);
                // A failure in the UDO menu translation is swallowed so that the language switch
                // still completes, and the finally block refreshes the cached messages either way.
                try
                {
                    CylaLia.ProcessForce.Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }
                finally
                {
                    // These messages are held in static fields, so they keep the previous
                    // language's text until they are reassigned here after the new message
                    // translations are loaded.
                    ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                    ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                    ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
                }

            }
            catch (Exception er)
            {
                // The error is registered first and then rethrown with added context, keeping the
                // original as the inner exception.
                ExceptionHandler.RegisterError($"{er.Message}", true, er);
                throw new Exception($"An error occured while the language was changing: {er.Message}", er);
            }
        }

        [Log]
        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(1);
        }

        [Log]
        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
                System.Windows.Forms.Application.Exit();
            else
                Environment.Exit(1);
        }

        [Log]
        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // This runs for every event type this handler receives and applies the same production
            // setting to all six menu entries. The resize work below runs only for
            // aet_FontChanged.
            ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;
            if (EventType == BoAppEventTypes.aet_FontChanged)
                InitializeFormsResizeOnFontChange();
        }

        private void InitializeFormsResizeOnFontChange()
        {
            // Each form type's event object is looked up and its InitializeFormResizeInfo is found
            // by name at runtime. Objects whose type has no public method of that name are
            // skipped. The method is invoked with no arguments.
            ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
            {
                var registerEvent = ItemEventRegister.GetProperEvent(formType);
                var method = registerEvent.GetType().GetMethod("InitializeFormResizeInfo");

                if (method != default(MethodInfo))
                    method.Invoke(registerEvent, null);
            });
        }
    }
}
