/*
 * Responds to application-wide client events by ending the add-in or refreshing its language,
 * menus and form layout. Company change, server termination and shutdown all end the process: they
 * leave the Windows Forms message loop if one is running on the calling thread, and otherwise exit
 * with code 1. A language change reloads translations keyed by the enum name of the client
 * language, then rebuilds and retranslates the menus and choose-from-list fields, and finally
 * refreshes the cached status-bar messages. A font change sets six menu entries from the
 * production-menu setting, and on an actual font change it asks each registered form event object
 * to recompute its resize data through reflection.
 */
using System;
using CylaLia.Core.Config;
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.Core.UI.UIInitializator;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class ProcessForceEventHandler : CylaLia.Core.UI.Events.ApplicationGlobalEvent
    {
        /// <summary>
        /// The client application handed to the base is the one the handlers read through the
        /// inherited application member.
        /// </summary>
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application)
        {
        }

        public override void OnCompanyChange(BoAppEventTypes EventType)
        {
            try
            {
                // MessageLoop is true only when a loop runs on the current thread; Exit then
                // closes the forms and lets the loop return, while without a loop the process is
                // stopped at once.
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    System.Environment.Exit(1);
                }
            }
            catch (Exception)
            {
                // A bare throw rethrows with the original stack trace.
                throw;
            }
        }

        public override void OnLanguageChange(BoAppEventTypes EventType)
        {
            try
            {
                // The client's language value is cast to the DI API language enum; a value with no
                // named member turns into its number as a string.
                SAPbobsCOM.BoSuppLangs suppLang = (SAPbobsCOM.BoSuppLangs)application.Language;
                string appLanguage = suppLang.ToString();

                // The three translation sets are loaded before the menus and fields below, so
                // those steps read texts in the new language.
                Translation.LoadMessageTranslations(appLanguage);
                Translation.LoadCFLTranslations(appLanguage);
                Translation.LoadSAPTranslations(appLanguage);

                // The instance is not kept; only the work of its constructor is used.
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);

                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();


                // Each translator takes a table name and runs against the DI company taken from
                // the UI connection, using the current client language.
                ChooseFromListTranslator chooseFromListManager = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                chooseFromListManager.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                ChooseFromListTranslator chooseFromListManager2 = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                chooseFromListManager2.TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);

                // Any failure in the UDO menu translation is ignored, so the status-bar messages
                // below are still refreshed.
                try
                {
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch
                {
                }

                // These static texts are replaced so later status-bar handling shows the new
                // language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is logged, then wrapped with context; the original stays as the inner
                // exception.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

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
                    System.Environment.Exit(1);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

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
                    System.Environment.Exit(1);
                }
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
                // All six entries get the same value from the general settings, so they are
                // enabled or disabled together.
                ConnectionHolder.Application.Menus.Item("43542").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4358").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4371").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4370").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4369").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4353").Enabled = API.Configuration.GeneralSettings.IsProductionMenuEnabled;

                // Menu states are reset for any event type passed in, but forms are only
                // re-measured for a real font change.
                if (EventType == BoAppEventTypes.aet_FontChanged)
                    InitializeFormsResizeOnFontChange();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void InitializeFormsResizeOnFontChange()
        {
            // GetMethod by name finds only a public method, and it throws if that name is
            // overloaded; Invoke with null arguments needs it to take no parameters, and objects
            // without the method are skipped.
            ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
            {
                var comObject = ItemEventRegister.GetProperEvent(formType);
                MethodInfo method = comObject.GetType().GetMethod("InitializeFormResizeInfo");
                if (method != null)
                {
                    method.Invoke(comObject, null);
                }
            });
        }
    }
}
