/*
 * Reacts to application-wide SAPbouiCOM events for the add-on. Company change, server termination
 * and shutdown all end the process: they leave the WinForms message loop if one is running, and
 * otherwise exit with code 1. A language change reloads the message, choose-from-list and SAP
 * translations for the new language, rebuilds the menus, retranslates choose-from-list fields for
 * two user tables, and refreshes three translated messages held in static fields of
 * ProcessForceStatusBarEventHandler. A font change sets the enabled state of several system menus
 * from GeneralSettings and, for a real font change, asks each form event known to
 * ItemEventRegister to recompute its resize info through reflection.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using System.Windows;
using CylaLia.Core.Translations;
using SAPbobsCOM;
using System.Windows.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Configuration;
using System.Reflection;

namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    internal class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        /// <summary>
        /// The application handed to the base is the one OnLanguageChange later reads for its
        /// language and DI company.
        /// </summary>
        public ProcessForceEventHandler(SAPbouiCOM.Application application) : base(application)
        {
        }

        #region IGlobalEvent

        [ExtremeLog]



        public override void OnCompanyChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // MessageLoop is true only when the current thread runs a WinForms message loop;
                // Exit then closes forms and lets that loop end, while Environment.Exit stops the
                // process at once.
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    // WinForms app
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Console app
                    System.Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [ExtremeLog]

        public override void OnLanguageChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // The UI language value is cast to the DI API language enum so that its enum name
                // can serve as the language key for all three translation loaders.
                BoSuppLangs lng = (BoSuppLangs)application.Language;

                string lang = lng.ToString();
                // Translations are loaded first so that the menus, choose-from-list captions and
                // messages built below pick up the new language.
                Translation.LoadMessageTranslations(lang);
                Translation.LoadCFLTranslations(lang);
                Translation.LoadSAPTranslations(lang);
                // The MenuManager is constructed only for its side effects; the instance is not
                // kept.
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                API.Tools.AppEngine.AppEngineManagerUI.SetAEMenu();
                // Each translator is bound to one user table and applies the current UI language
                // to its choose-from-list fields through the DI company connection.
                ChooseFromListTranslator tr = new ChooseFromListTranslator("@DORBEFEN_OBOM");
                tr.TranslateChooseFromListFields((Company)application.Company.GetDICompany(), application.Language);

                ChooseFromListTranslator tr2 = new ChooseFromListTranslator("@DORBEFEN_OMOR");
                tr2.TranslateChooseFromListFields((Company)application.Company.GetDICompany(), application.Language);

                // Any failure in the UDO menu translation is swallowed, so the status bar messages
                // below are still refreshed.
                try
                {
                    CylaLia.ProcessForce.Tools.Menu.DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch { }
                // Storing the translated texts in these static fields keeps them in step with the
                // active language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage = Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
            }
            catch (Exception ex)
            {
                // The error is registered first, then rethrown wrapped with the original kept as
                // the inner exception.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                throw new Exception("An error occured while the language was changing: " + ex.Message, ex);
            }
        }

        [ExtremeLog]

        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // Same exit path as on company change.
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    // WinForms app
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Console app
                    System.Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [ExtremeLog]

        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // Same exit path as on company change.
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    // WinForms app
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Console app
                    System.Environment.Exit(1);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [ExtremeLog]

        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // Each of these system menus gets the same enabled state from
                // GeneralSettings.IsProductionMenuEnabled, and this runs on every call, not only
                // for font changes.
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;
                // Form resize info is rebuilt only when the event is an actual font change.
                if (EventType == 
                    SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
                {
                    InitializeFormsResizeOnFontChange();
                }
            }
            catch (Exception ex)
            { throw; }
        }
        #endregion

        private void InitializeFormsResizeOnFontChange()
        {
            CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEventFormTypes().ForEach(formType =>
            {
                var eventObj = CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(formType);
                // GetMethod looks up InitializeFormResizeInfo by name on the event object's
                // runtime type; types without such a public method are skipped, and the method is
                // invoked with no arguments.
                var initializeByTypeMethod = eventObj.GetType().GetMethod("InitializeFormResizeInfo");
                if (initializeByTypeMethod != null) { initializeByTypeMethod.Invoke(eventObj, null); }
            });
        }
    }
}
