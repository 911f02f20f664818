/*
 * Reacts to SAP Business One application-level events for the add-in. A company change, a server
 * termination or a shutdown ends the process. A language change reloads translations and rebuilds
 * the menus and choose-from-list texts. A font change re-applies the enabling of the production
 * menus and asks each registered form event object to recompute its resize data. The language
 * handler reads the status-bar messages from the shared static Translation state, so the message
 * translations must be loaded before those reads.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        /// <summary>
        /// Ends the add-in when the company changes: inside a running Windows Forms message loop it
        /// asks the loop to close, and otherwise it terminates the process at once with exit code
        /// 1.
        /// </summary>
        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            try
            {
                if (System.Windows.Forms.Application.MessageLoop)
                    System.Windows.Forms.Application.Exit();
                else
                    Environment.Exit(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The UI language number is cast to the DI API language enum, and its member name
                // becomes the key for all three translation loads; a number with no matching enum
                // member yields its digits as the name.
                SAPbobsCOM.BoSuppLangs language = (SAPbobsCOM.BoSuppLangs)application.Language;
                string languageName = language.ToString();
                Translation.LoadMessageTranslations(languageName);
                Translation.LoadCFLTranslations(languageName);
                Translation.LoadSAPTranslations(languageName);

                //Menu Manager
                MenuManager menuManager = new MenuManager(@"UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                // These menu setups run after the translations above are loaded.
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManager.SetAEMenu();

                //ChooseFromList 
                ChooseFromListTranslator translator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                // One translator is created per table name, and each is given the same DI company
                // and UI language.
                translator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                translator = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                translator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                try
                {
                    // Any failure here is swallowed so that the status-bar messages below are
                    // still set.
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }

                // These are read after LoadMessageTranslations, so the static handler texts come
                // out in the newly selected language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is registered first, then rethrown wrapped, with the original kept as
                // the inner exception.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Uses the same exit logic as a company change: close the message loop if one is running,
        /// otherwise exit with code 1.
        /// </summary>
        public override void OnServerTerminition(BoAppEventTypes EventType)
        {
            try
            {
                if (System.Windows.Forms.Application.MessageLoop)
                    System.Windows.Forms.Application.Exit();
                else
                    Environment.Exit(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the same exit logic as a company change and a server termination.
        /// </summary>
        public override void OnShutDown(BoAppEventTypes EventType)
        {
            try
            {
                if (System.Windows.Forms.Application.MessageLoop)
                    System.Windows.Forms.Application.Exit();
                else
                    Environment.Exit(1);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFontChange(BoAppEventTypes EventType)
        {
            try
            {
                // All six menu entries follow the production-menu setting on every call, not only
                // when the event is a font change.
                ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;

                // Resize data is rebuilt only for an actual font-changed event.
                if (EventType == BoAppEventTypes.aet_FontChanged)
                {
                    InitializeFormsResizeOnFontChange();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        #region FormsResizing

        private void InitializeFormsResizeOnFontChange()
        {
            ItemEventRegister.GetProperEventFormTypes().ForEach((formType) =>
            {
                var eventObject = ItemEventRegister.GetProperEvent(formType);

                // GetMethod by name finds only public methods; a type without this method is
                // skipped, and a type with several overloads of it would raise an ambiguous-match
                // error.
                MethodInfo methodInfo = eventObject.GetType().GetMethod("InitializeFormResizeInfo");

                if (methodInfo != null)
                {
                    // The method is invoked with no arguments, so it must take no parameters.
                    methodInfo.Invoke(eventObject, null);
                }
            });
        }

        #endregion FormsResizing
    }
}
