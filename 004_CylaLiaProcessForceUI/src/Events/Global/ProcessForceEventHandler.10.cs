/*
 * Handles application-wide events from the SAP Business One UI. On a company change, server
 * termination or shutdown it ends the add-on. On a language change it reloads translations and
 * rebuilds menus, choose-from-list captions and cached messages. On a font change it re-applies
 * the production menu setting and asks each registered form event to recompute its resize layout.
 * The language handler uses the application object passed to the base constructor, while the font
 * handler goes through ConnectionHolder.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using APP = CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.Models;
using SAPbobsCOM;
using CylaLia.Core.UI;

using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.UIInitializator;
using CylaLia.Core.UI.Events.UIInitializator;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(Application application)
            : base(application)
        {
        }

        /// <summary>
        /// A company change ends the add-on instead of reconnecting. The branch depends on whether
        /// a Windows Forms message loop is running on the calling thread.
        /// </summary>
        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            if (!System.Windows.Forms.Application.MessageLoop)
            {
                // Without a Windows Forms message loop the process is terminated
                System.Environment.Exit(1);
            }
            else
            {
                // Closes all open Windows Forms when exiting the Add-On
                System.Windows.Forms.Application.Exit();
            }
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The UI language value is cast directly to the DI API language enum, and its enum
                // name is passed unchanged to each translation loader as the language suffix.
                SAPbobsCOM.BoSuppLangs suppLangs = (BoSuppLangs)application.Language;
                string languageExt = suppLangs.ToString();

                // The message texts read at the end of this method come from these tables, so they
                // must be loaded first.
                Translation.LoadMessageTranslations(languageExt);
                Translation.LoadCFLTranslations(languageExt);
                Translation.LoadSAPTranslations(languageExt);

                // Rebuilds the add-on menu from the menu XML, then sets the production, resources,
                // MRP and AppEngine menus again.
                var menuManager = new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                APP.AppEngineManager.SetAEMenu();

                // Each of the two user tables gets its choose-from-list fields translated through
                // the DI company object for the current UI language.
                ChooseFromListTranslator chooseFromListTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                chooseFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                ChooseFromListTranslator chooseFromListTranslator2 = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                chooseFromListTranslator2.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                // Any failure in the UDO menu translation is swallowed, so it cannot abort the
                // remaining steps of the language change.
                try
                {
                    Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch { }

                // These status bar messages are static strings that keep their text across calls.
                // They must be reassigned here or they stay in the previous language.
                Global.ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                Global.ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                Global.ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is logged first, then rethrown with the original as the inner
                // exception, so the caller still sees the failure.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Server termination uses the same exit logic as a company change.
        /// </summary>
        public override void OnServerTerminition(BoAppEventTypes EventType)
        {
            if (!System.Windows.Forms.Application.MessageLoop)
            {
                // Without a Windows Forms message loop the process is terminated
                System.Environment.Exit(1);
            }
            else
            {
                // Closes all open Windows Forms when exiting the Add-On
                System.Windows.Forms.Application.Exit();
            }
        }

        /// <summary>
        /// Shutdown uses the same exit logic as a company change.
        /// </summary>
        public override void OnShutDown(BoAppEventTypes EventType)
        {
            if (!System.Windows.Forms.Application.MessageLoop)
            {
                // Without a Windows Forms message loop the process is terminated
                System.Environment.Exit(1);
            }
            else
            {
                // Closes all open Windows Forms when exiting the Add-On
                System.Windows.Forms.Application.Exit();
            }
        }

        public override void OnFontChange(BoAppEventTypes EventType)
        {
            // Six system menu entries follow the production menu setting on every event routed
            // here. Only the resizing below is limited to aet_FontChanged.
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

        /// <summary>
        /// For each form type known to the item event register, fetches its event object and calls
        /// InitializeFormResizeInfo by reflection with no arguments. Event objects without that
        /// public method are skipped.
        /// </summary>
        private void InitializeFormsResizeOnFontChange()
        {
            ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
            {
                IApplicationItemEvent ev = ItemEventRegister.GetProperEvent(formType);

                System.Reflection.MethodInfo mi = ev.GetType().GetMethod("InitializeFormResizeInfo");
                if (mi != null)
                    mi.Invoke(ev, null);
            });
        }
    }
}
