using System;
using CylaLia.Automation;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Models;
using SAPbobsCOM;
using Application = System.Windows.Forms.Application;
using System.Reflection;
using System.Windows.Forms;
using CylaLia.Core.UI.UIInitializator;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application)
        {
        }


        public override void OnCompanyChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if(Application.MessageLoop)
            {
                Application.Exit();
            }
            else
            {
                Environment.Exit(1); 
            }
        }

        public override void OnLanguageChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                var companyLanguage = (BoSuppLangs)application.Language;
                var language = companyLanguage.ToString();

                Translation.LoadMessageTranslations(language);
                Translation.LoadCFLTranslations(language);
                Translation.LoadSAPTranslations(language);
                var menu = new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();

                API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();

                var chooseFromListTranslator = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                chooseFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                chooseFromListTranslator = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                chooseFromListTranslator.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

#if(!DEBUG)
        try
        {
#endif

                Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
#if(!DEBUG)
        }
        catch
        {
        }
#endif

                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage =
                    Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage =
                    Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if (Application.MessageLoop)
            {
                Application.Exit();
            }
            else
            {
                Environment.Exit(1);
            }
        }

        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            if (Application.MessageLoop)
            {
                Application.Exit();
            }
            else
            {
                Environment.Exit(1);
            }
        }

        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
            ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;

            if (EventType == SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
            {
                InitializeFormsResizeOnFontChange();
            }
        }

        private void InitializeFormsResizeOnFontChange()
        {
           
            ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
                {
                    var itemEvent = ItemEventRegister.GetProperEvent(formType);

                    MethodInfo initializeResizeMethod =
                        itemEvent.GetType().GetMethod("InitializeFormResizeInfo");

                    if (initializeResizeMethod != null)
                        initializeResizeMethod.Invoke(itemEvent, null);
                }
            );
        }
    }
}
