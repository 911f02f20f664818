/*
 * Reacts to application-level events of the SAP Business One client. Company change, server
 * termination and shutdown all end the add-on, either through Application.Exit when a Windows
 * Forms message loop is running or through Environment.Exit with code 1. A language change reloads
 * the translations and then re-applies the menus, choose-from-list captions and status bar strings
 * that use them. Production menu enabling and form resizing are handled in the font-change
 * handler.
 */
using System;
using System.Windows.Forms;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        #region application events
        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            // Application.Exit only ends a running message loop, so without one the process is
            // ended directly with exit code 1.
            if (System.Windows.Forms.Application.MessageLoop)
            {
                System.Windows.Forms.Application.Exit();
            }
            else
            {
                System.Environment.Exit(1);
            }
        }                      

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The language id is cast to BoSuppLangs, and its enum name, such as ln_English,
                // is the key for all three translation loads.
                string lang = ((BoSuppLangs)application.Language).ToString();
                Translation.LoadMessageTranslations(lang);
                Translation.LoadCFLTranslations(lang);
                Translation.LoadSAPTranslations(lang);
                // After the loads, the add-on menu is rebuilt from UI/Menu/menu.xml under
                // DORBEFEN_MENU. Then the production, resources, MRP and AE menus are set again.
                MenuManager menu = new CylaLia.Core.UI.Menu.MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                API.Tools.AppEngine.AppEngineManager.SetAEMenu();
                // Choose-from-list field captions are translated for the tables @DORBEFEN_OBOM and
                // @DORBEFEN_OMOR, through the DI API company behind the UI session.
                var CFLTranslatorOBOM = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                CFLTranslatorOBOM.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                var CFLTranslatorOMOR = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                CFLTranslatorOMOR.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                // A failure here is ignored, so the status bar strings below are still refreshed.
                try
                {
                    CylaLia.ProcessForce.Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch { }

                // ProcessForceStatusBarEventHandler compares status bar texts against these three
                // strings, so they have to be reloaded in the current language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {

                // Any other failure is logged through ExceptionHandler and rethrown with a
                // prefixed message. The steps after the failing one are skipped.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }


        }

        public override void OnServerTerminition(BoAppEventTypes EventType)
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

        public override void OnShutDown(BoAppEventTypes EventType)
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

        public override void OnFontChange(BoAppEventTypes EventType)
        {
            // The six menus are set from IsProductionMenuEnabled whatever EventType is. Only the
            // resize below is limited to aet_FontChanged.
            ConnectionHolder.Application.Menus.Item("43542").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;

            if (EventType == BoAppEventTypes.aet_FontChanged)
            {
                InitializeFormsResizeOnFontChange();
            }
        }

        private void InitializeFormsResizeOnFontChange()
        {
            // For each registered form type, the item event handler is checked through reflection
            // for a public method named InitializeFormResizeInfo, and handlers without it are
            // skipped. The method is invoked with no arguments, so it must be parameterless, and
            // GetMethod throws if that name is overloaded.
            CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEventFormTypes()
                .ForEach((string formType) =>
                {
                    CylaLia.Core.UI.Events.IApplicationItemEvent itemEvent = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(formType);
                    System.Reflection.MethodInfo method = itemEvent.GetType().GetMethod("InitializeFormResizeInfo");
                    if (method != null)
                    {
                        method.Invoke(itemEvent, null);
                    }
                });
        }
        #endregion
    }
}
