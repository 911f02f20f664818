/*
 * Handles application-level SAP Business One UI events for the add-on. A company change, a server
 * termination and a shutdown all end the process. A language change reloads translations and
 * menus, retranslates choose-from-list fields for two tables, and refreshes static status bar
 * messages. If any step fails, the error is registered and rethrown. A font change enables or
 * disables a fixed set of menu entries from one setting. Only for the font-changed event type, it
 * then asks each registered item event handler to rebuild its resize information through
 * reflection.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.Exception;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Model;
using CylaLia.Core.Preferences;
using CylaLia.Core.Resources;
using CylaLia.Core.Translations;
using CylaLia.Core.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Statusbar;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.DeliveryNoteScripts;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.ProcessForce.UI.Handlers;
using CylaLia.ProcessForce.API.Configuration;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.UIInitializator;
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

        
        public override void OnCompanyChange(SAPbouiCOM.BoAppEventTypes EventType)
        {

            // A running Windows Forms message loop on this thread is ended with Application.Exit
            // so it can close its forms; without one, the process stops at once with exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                System.Environment.Exit(1);
            }
        }


        public override void OnLanguageChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // The UI language number is cast to the DI API language enum, and its enum name
                // becomes the key for all three translation loads below.
                SAPbobsCOM.BoSuppLangs lang = (SAPbobsCOM.BoSuppLangs)application.Language;
                string currentLanguage = lang.ToString();
                //for strings from DB
                Translation.LoadMessageTranslations(currentLanguage);
                //for CFLs
                Translation.LoadCFLTranslations(currentLanguage);
                //for SAP menus
                Translation.LoadSAPTranslations(currentLanguage);

                // The MenuManager instance is not kept, so only its constructor's work on the
                // application's menus takes effect.
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);

                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();

                // The same translator type runs once per table, each time with the DI company
                // taken from the UI connection and the current UI language.
                var boTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                boTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                var morTranslator = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                morTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);


                // Any failure in the UDO menu translation is caught and ignored, so the status bar
                // messages below are still refreshed.
                try
                {
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }


                // These static messages are reassigned here so that status bar messages shown
                // later use the new language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is recorded first and then rethrown, wrapped with the original as the
                // inner exception, so the caller still sees the failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Uses the same exit choice as a company change.
        /// </summary>
        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
            {
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                System.Environment.Exit(1);
            }
        }


        /// <summary>
        /// Uses the same exit choice as a company change.
        /// </summary>
        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if (System.Windows.Forms.Application.MessageLoop)
            {
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                System.Environment.Exit(1);
            }
        }

        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            // All six menu entries follow the same production-menu setting, and this runs for
            // every event routed here. The resize step below runs only for aet_FontChanged.
            ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;             
            if(EventType == SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
            {                   
                InitializeFormsResizeOnFontChange();
            }
        }
        private void InitializeFormsResizeOnFontChange()
        {
            // For each form type that has a registered item event, the handler instance is looked
            // up and its public InitializeFormResizeInfo is invoked with no arguments. Handlers
            // without such a method are skipped.
            UIInitializator.ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
            {
                var itemEventInstance = UIInitializator.ItemEventRegister.GetProperEvent(formType);
                MethodInfo method = itemEventInstance.GetType().GetMethod("InitializeFormResizeInfo");
                if (method != null)
                {
                    method.Invoke(itemEventInstance, null);
                }
            });           
        }
    }
}
