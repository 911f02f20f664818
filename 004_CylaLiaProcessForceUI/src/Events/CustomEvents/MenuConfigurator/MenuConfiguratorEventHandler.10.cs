/*
 * Handles item events for the menu configurator form. The cancel button closes the form. The save
 * button applies the form's matrix to the selected user's menu data and writes it to that user's
 * XML file. Load and resize events keep the layout scaled. The isFormResizedForInitialization flag
 * is set at construction and on load, so the next resize event skips scaling. HandleEvent limits
 * the handler to forms of type DORBEFEN_MenuConfig.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [EnableEvent("DORBEFEN_MenuConfig")]
    internal class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler()
        {
            // Starting with the flag set means the first resize event after construction does not
            // scale the form.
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
                    var currentForm = itemEvent.CurrentForm;
                    var dataTable = currentForm.DataSources.DataTables.Item("menuCfgDt");

                    var userCode = currentForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // With no user selected, saving stops with a status bar error and the form
                    // stays open.
                    if (string.IsNullOrEmpty(userCode))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"),
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
                    }

                    // The generator starts from the menu data extracted for the selected user, and
                    // the matrix contents are applied to it below.
                    ProcessForceMenuGenerator menuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(userCode).MenuData);

                    // Push the matrix values into the bound data table before reading it.
                    (currentForm.Items.Item("menuCfgMtx").Specific as SAPbouiCOM.Matrix).FlushToDataSource();

                    // Save changes if there were any.
                    if (menuGenerator.UpdateProcessForceMenuCollection(dataTable))
                    {
                        // Store user specific menu xml definition as XML file.
                        menuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(userCode));
                    }

                    // The form closes and the restart notice appears even when the update reports
                    // no changes.
                    currentForm.Close();
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");
                }
                catch (Exception e)
                {
                    // A failure anywhere in the save path, including extraction, the update or the
                    // file write, is shown on the status bar and leaves the form open.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {e.Message}",
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both dimensions come from the same form definition under the current working
                // directory, with the same prefix. A zero for either one, or any exception, falls
                // back to 430 by 740.
                int formHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int formWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");

                // If the default size could not be read from the form definition we set the values manually
                if (formHeight is 0 || formWidth is 0)
                {
                    // Manually set values
                    rectangleResizer = new RectangleResizer(430, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(formHeight, formWidth);
                }
            }
            catch (Exception)
            {
                // Manually set values
                rectangleResizer = new RectangleResizer(430, 740);
            }

            // Setting the flag here makes the next resize event after load skip scaling.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Scaling runs only after the action and only when the flag is clear.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                // Only the item menuCfgRct is passed to the resizer.
                rectangleResizer.Resize(form, new string[] { "menuCfgRct" });
            }
            // The flag is cleared on every resize event, whether before or after the action, so
            // only one event is skipped.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from the configurator form type reach the overrides above.
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
