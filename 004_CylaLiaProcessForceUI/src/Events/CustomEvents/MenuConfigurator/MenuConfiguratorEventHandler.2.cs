/*
 * Handles item events for the menu configurator form. Save flushes the matrix into the "menuCfgDt"
 * table, rebuilds the menu collection from the selected user's extracted menu data and writes it
 * to that user's XML file; cancel only closes the form. On load, a resizer is built from the form
 * XML's default size. The isFormResizedForInitialization flag lets the first resize event after
 * construction or load pass without resizing. HandleEvent accepts only form type
 * "DORBEFEN_MenuConfig".
 */
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Enums;
using CylaLia.ProcessForce.UI.Events.Core;
using CylaLia.Core.UI.Attributes;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Events.CustomEvents.ConfigurationWindow;
using CylaLia.ProcessForce.UI.Events.CustomEvents.Helpers;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Events;
using System;
using System.Linq;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.Core.Translations;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Enums;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    //Swiadomie nie ma tutaj formid, zeby na pewno zglosil sie tylko do tego jednego eventu.
    [EnableEvent("DORBEFEN_MenuConfig")]
    internal class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler() : base()
        {
            // Starts true so the first resize event does not rescale the form.
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "cancelBtn")
            {
                itemEvent.CurrentForm.Close();
            }
            else if (itemEvent.ItemUID == "saveBtn")
            {
                try
                {
                    Form processForceMenuCfgForm = itemEvent.CurrentForm;
                    DataTable dataTable = processForceMenuCfgForm.DataSources.DataTables.Item("menuCfgDt");
                    string selectedValidUser = processForceMenuCfgForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // With no user selected, the handler returns early: the form stays open and no
                    // file is written.
                    if (string.IsNullOrEmpty(selectedValidUser))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"),
                                   BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
                    }

                    ProcessForceMenuExtractor processForceMenuExtractor = new ProcessForceMenuExtractor(selectedValidUser);
                    ProcessForceMenuGenerator processForceMenuGenerator = new ProcessForceMenuGenerator(processForceMenuExtractor.MenuData);

                    Matrix processForceMenuConfigMatrix = processForceMenuCfgForm.Items.Item("menuCfgMtx").Specific as Matrix;

                    // Copies pending matrix edits into the bound data source, so the data table
                    // read by UpdateProcessForceMenuCollection holds the user's latest changes.
                    processForceMenuConfigMatrix.FlushToDataSource();

                    // The XML is written only when the update returns true, but the form still
                    // closes and the restart message shows either way.
                    if (processForceMenuGenerator.UpdateProcessForceMenuCollection(dataTable))
                    {
                        processForceMenuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(selectedValidUser));
                    }
                    processForceMenuCfgForm.Close();
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"));
                }
                catch (Exception ex)
                {
                    // Any exception from extraction, update or save is shown in the status bar
                    // with its message; a failure before the close leaves the form open.
                    ConnectionHolder.Application.StatusBar.SetText(string.Concat(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError"), ": ", ex.Message),
                                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                // A zero from either lookup counts as no usable size, and the handler falls back
                // to 430 high by 740 wide, in the same height-then-width order as the constructor
                // call below.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(430, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                // The same fallback size is used if reading the form XML throws.
                rectangleResizer = new RectangleResizer(430, 740);
            }
            // Set again so the next resize event after load is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events that are not the one skipped after initialization move
            // "menuCfgRct".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form currentForm = itemEvent.CurrentForm;

                rectangleResizer.Resize(currentForm, new string[] {
                    "menuCfgRct",
                });
            }
            // Cleared on every call, so only one event is skipped after each set.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Matches by form type rather than form UID, so every instance of this form is
            // handled.
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
