/*
 * Shows or hides menus in the SAP Business One client by loading XML batch-action files through
 * the shared `ConnectionHolder.Application`. Each `Set`/`Disable` method picks an enable or
 * disable file from one condition: a production setting, the AppEngine state, the client type or a
 * config table value. It then sends that file's XML to `LoadBatchActions`.
 * `RestoreProductionMenuSequence` removes the popups listed under father menu 4352 in `menu.xml`
 * and then builds a `MenuManager` from the same file. All members are static and need
 * `ConnectionHolder` to already hold a connected application and company.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Tools.AppEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;


namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal class SapMenuInitializer
    {
        #region SetFunction

        internal static void SetProductionMenu()
        {
            try
            {
                // The setting is looked up for the current company's user signature; a false
                // result loads the disable file and a true result loads the enable file.
                if (!CylaLia.Core.DI.Queries.Query.Queries.IsStandardProductionEnabledSettingFromThreeLevels(CylaLia.Core.Connection.ConnectionHolder.GetCompany().UserSignature))
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load("UI/Forms/SAP/GeneralSettings/DisableMenu.xml");
                    // `InnerXml` turns the parsed document back into a string, because
                    // `LoadBatchActions` takes the XML text by ref rather than an `XmlDocument`.
                    string menuContent = xmlDoc.InnerXml;
                    CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
                }
                else
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableMenu.xml");
                    string menuContent = xmlDoc.InnerXml;
                    CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
                }
            }
            catch (Exception ex)
            {
                // A failure in either the lookup or the load is registered with a translated
                // message instead of being thrown to the caller.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SapMenuInitializer_CannotInitializeSap"), true, ex);
            }
        }
        /// <summary>
        /// There is no try/catch here, so a missing file or a rejected batch action propagates to
        /// the caller.
        /// </summary>
        internal static void SetCostsComparisonMenu()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableCostsComparisonMenu.xml");
            string menuContent = xmlDoc.InnerXml;
            CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
        }
        internal static void DisableBatchTraceabilityMenuIfBrowserMode()
        {
            // Only the browser client type loads the disable file; any other client type leaves
            // the batch traceability menu unchanged.
            if (CylaLia.Core.Connection.ConnectionHolder.Application.ClientType == SAPbouiCOM.BoClientType.ct_Browser)
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("UI/Forms/Custom/BatchTraceability/DisableBatchMenu.xml");
                string menuContent = xmlDoc.InnerXml;
                CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
            }
        }
        internal static void SetMrpMenu()
        {
            if (AppEngineManagerUI.IsAEEnabled())
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableMrpMenu.xml");
                string menuContent = xmlDoc.InnerXml;
                CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
            }
            else
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load("UI/Forms/SAP/GeneralSettings/DisableMrpMenu.xml");
                string menuContent = xmlDoc.InnerXml;
                CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
            }
        }
        internal static void SetResourcesMenu()
        {
            try
            {
                // Reads `U_ShowResourceMenu` from the `@DORBEFEN_CONFIG` row whose `Code` is "1".
                QueryManager qm = new QueryManager();
                qm.SimpleTableName = "@DORBEFEN_CONFIG";
                qm.SetSimpleResultFields(new string[] { "U_ShowResourceMenu" });
                qm.SetSimpleWhereFields(new string[] { "Code" });
                using (CTRecordset rs = qm.ExecuteSimpleParameters("1"))
                {
                    try
                    {
                        // With no matching row, neither file is loaded and the menu stays as it
                        // is.
                        if (rs.RecordCount != 0)
                        {
                            string val = rs.Fields.Item("U_ShowResourceMenu").Value;
                            // Empty or "N" hides the menu and "Y" shows it; any other value, such
                            // as "y", loads nothing.
                            if (string.IsNullOrEmpty(val) || val == "N")
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.Load("UI/Forms/SAP/GeneralSettings/DisableResourcesMenu.xml");
                                string menuContent = xmlDoc.InnerXml;
                                CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
                            }
                            else if (val == "Y")
                            {
                                XmlDocument xmlDoc = new XmlDocument();
                                xmlDoc.Load("UI/Forms/SAP/GeneralSettings/EnableResourcesMenu.xml");
                                string menuContent = xmlDoc.InnerXml;
                                CylaLia.Core.Connection.ConnectionHolder.Application.LoadBatchActions(ref menuContent);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors while reading the field or loading the XML are registered here.
                        // Errors while building or running the query reach the outer catch, which
                        // discards them without registering.
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_SapMenuInitializer_CannotInitializeSap"), true, ex);
                    }
                }
            }
            catch
            {
            }
        }
        internal static void RestoreProductionMenuSequence()
        {
            try
            {
                // Keys are the popups' `UniqueID`s; the `Position` values are collected but not
                // read in this method.
                var menuItems = GetPopupSequence();
                foreach (KeyValuePair<string, int> menuItem in menuItems)
                {
                    // The `Exists` check means that IDs not currently in the menu bar are skipped,
                    // so `RemoveEx` is called only on menus that are present.
                    if (CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Exists(menuItem.Key))
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.Menus.RemoveEx(menuItem.Key);
                    }
                }
                // The popups removed above are defined in this same `menu.xml`; the `mm` variable
                // is not used after construction.
                CylaLia.Core.UI.Menu.MenuManager mm = new CylaLia.Core.UI.Menu.MenuManager(
                          "UI/Menu/menu.xml",
                          CylaLia.Core.Connection.ConnectionHolder.Application,
                          "DORBEFEN_MENU",
                          false);
            }
            catch (Exception)
            {
                // Any failure, whether from the removal or from building the `MenuManager`, is
                // rethrown as a new exception with this fixed English message, and the caught
                // exception is not attached.
                throw new Exception("Restoration of ProcessForce menu items' sequence has failed.");
            }
        }
        private static Dictionary<string, int> GetPopupSequence()
        {
            // The path is resolved against `Environment.CurrentDirectory`, so this depends on the
            // process working directory.
            var menuDocument = System.Xml.Linq.XDocument.Load(System.IO.Path.Combine(Environment.CurrentDirectory, @"UI\Menu\menu.xml"));

            // A `Menu` element without a `FatherUID` attribute makes `.Value` throw a
            // `NullReferenceException`.
            var items = menuDocument.Descendants("Menu").Where(node => node.Attribute("FatherUID").Value == "4352");
            Dictionary<string, int> popupOrder = new Dictionary<string, int>();
            foreach (var item in items)
            {
                // `Add` throws if two popups share a `UniqueID`, and `Convert.ToInt32` throws if
                // `Position` is not an integer.
                popupOrder.Add(item.Attribute("UniqueID").Value, Convert.ToInt32(item.Attribute("Position").Value));
            }
            return popupOrder;
        }
        #endregion


    }
}
