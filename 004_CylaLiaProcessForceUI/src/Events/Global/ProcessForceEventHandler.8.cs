/*
 * Reacts to SAP Business One application-wide events by ending the process, refreshing translated
 * texts and menus, or resetting menu state and form layout. Company change, server termination and
 * shutdown all run the same exit logic. Language change reloads the translation tables for the new
 * language, rebuilds the menus, retranslates choose-from-list fields and refreshes the static
 * status-bar messages. Font change re-applies the enabled state of a fixed set of menu items from
 * GeneralSettings. Only for the font-changed event type does it also ask each registered
 * item-event handler to rebuild its resize information.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Configuration;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using CylaLia.ProcessForce.Tools.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.Translations;
using System.Windows.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.UIInitializator;
namespace CylaLia.ProcessForce.UI.Events.Global
{
    [EnableEvent]
    class ProcessForceEventHandler : ApplicationGlobalEvent
    {
        /// <summary>
        /// The application is only passed on to the base class, which supplies the application
        /// field that OnLanguageChange reads.
        /// </summary>
        public ProcessForceEventHandler(SAPbouiCOM.Application application)
            : base(application)
        {
        }
        #region EventDecoration
        public override void OnCompanyChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                #region Exit ProcessForce on company change
                // MessageLoop is true when this thread runs a Windows Forms message loop;
                // Application.Exit then closes the forms and lets that loop return, otherwise
                // Environment.Exit ends the process at once with exit code 1.
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    //Aplikacja WindowsForm 
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Aplikacja Console
                    System.Environment.Exit(1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The order matters: the translation tables must be loaded before the menus and messages
        /// below read translated texts from them.
        /// </summary>
        public override void OnLanguageChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                // The numeric language is cast to the DI API language enum, and its member name
                // becomes the key passed to every loader; a value with no enum member would turn
                // into its digits instead.
                var lang = (SAPbobsCOM.BoSuppLangs)application.Language;
                var langStr = lang.ToString();
                Translation.LoadMessageTranslations(langStr);
                Translation.LoadCFLTranslations(langStr);
                Translation.LoadSAPTranslations(langStr);
                // The MenuManager is built only for the work its constructor does, and the
                // instance is not kept.
                new MenuManager("UI/Menu/menu.xml", application, "DORBEFEN_MENU", false);
                // These menu setters run after the menu rebuild above, so they act on the menus it
                // produced.
                SapMenuInitializer.SetProductionMenu();
                SapMenuInitializer.SetResourcesMenu();
                SapMenuInitializer.SetMrpMenu();
                AppEngineManagerUI.SetAEMenu();
                (new ChooseFromListTranslator("@DORBEFEN_OBOM")).TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                (new ChooseFromListTranslator("@DORBEFEN_OMOR")).TranslateChooseFromListFields((SAPbobsCOM.Company)application.Company.GetDICompany(), application.Language);
                // Any failure while translating the UDO find and add menus is swallowed, so the
                // status-bar messages below are still refreshed.
                try
                {
                    //translate UDOs names of find and add windows from Tools 
                    DictionaryUdoMenuTranslator.Translator.Translate();
                }
                catch { }
                #region statusBarMessages
                // These static messages are read elsewhere, so they must be reassigned here or
                // they would stay in the previous language.
                ProcessForceStatusBarEventHandler.BubbleEventFalseErrorMessage = Translation.GetTranslatedMessage("BubbleEventFalseErrorMessage");
                ProcessForceStatusBarEventHandler.CloseManufacturingOrderFormSettingsInitalizingErrorMessage =Translation.GetTranslatedMessage("CloseManufacturingOrderFormSettingsInitalizingErrorMessage");
                ProcessForceStatusBarEventHandler.DataBaseStructureWasChanged = Translation.GetTranslatedMessage("DORBEFEN_DatabaseStructureWasChanged");
                #endregion
            }
            catch (Exception exc)
            {
                // The error is recorded first, then rethrown wrapped with a message naming the
                // language change and keeping the original as inner exception.
                ExceptionHandler.RegisterError(exc.Message, true, exc);
                throw new Exception(String.Format("An error occured while the language was changing: {0}", exc.Message), exc);
            }
        }
        /// <summary>
        /// Ends the process the same way as a company change.
        /// </summary>
        public override void OnServerTerminition(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                #region Exit ProcessForce on server terminition event
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    //Aplikacja WindowsForm 
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Aplikacja Console
                    System.Environment.Exit(1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Ends the process the same way as a company change.
        /// </summary>
        public override void OnShutDown(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                #region Exit ProcessForce on ShutDown event
                if (System.Windows.Forms.Application.MessageLoop)
                {
                    //Aplikacja WindowsForm 
                    System.Windows.Forms.Application.Exit();
                }
                else
                {
                    // Aplikacja Console
                    System.Environment.Exit(1);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// The menu enabled flags are set on every call whatever the event type, while the form
        /// resize runs only for aet_FontChanged.
        /// </summary>
        public override void OnFontChange(SAPbouiCOM.BoAppEventTypes EventType)
        {
            try
            {
                #region Production Menu
                ConnectionHolder.Application.Menus.Item("43542").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4358").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4371").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4370").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4369").Enabled = GeneralSettings.IsProductionMenuEnabled;
                ConnectionHolder.Application.Menus.Item("4353").Enabled = GeneralSettings.IsProductionMenuEnabled;
                #endregion
                if (EventType == SAPbouiCOM.BoAppEventTypes.aet_FontChanged)
                {
                    InitializeFormsResizeOnFontChange();
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        /// <summary>
        /// Each handler is searched by reflection for a public method named
        /// InitializeFormResizeInfo and invoked with no arguments. Handlers without that method are
        /// skipped, and a method that needs parameters would make Invoke throw.
        /// </summary>
        private void InitializeFormsResizeOnFontChange()
        {
            ItemEventRegister.GetProperEventFormTypes().ForEach(formType => {
                CylaLia.Core.UI.Events.IApplicationItemEvent item = ItemEventRegister.GetProperEvent(formType);
                var method = item.GetType().GetMethod("InitializeFormResizeInfo");
                if (method != null)
                {
                    method.Invoke(item, null);
                }
            });
        }

        #endregion
    }
}
