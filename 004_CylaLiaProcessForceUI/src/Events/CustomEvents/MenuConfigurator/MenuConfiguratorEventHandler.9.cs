/*
 * Handles the menu configuration form: cancel closes it, and save reads the chosen user, copies
 * the matrix edits into the data table, updates that user's menu collection and writes it to the
 * user's XML file. On load it reads the form's default size from the form definition XML, falling
 * back to 430 by 740, and later resize events lay out a rectangle item with that size. A flag
 * shared by the constructor, load and resize makes the first resize event after setup clear the
 * flag instead of resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Tools;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MenuConfig")]
    class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler()
        {
            // Set here and again on load, so the next resize event only clears the flag.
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
                    Form form = itemEvent.CurrentForm;
                    DataTable dataTable = form.DataSources.DataTables.Item("menuCfgDt");
                    string userCode = form.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // With no user code the save stops before any menu data is read, and the form
                    // stays open.
                    if (string.IsNullOrEmpty(userCode))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"),
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error
                            );
                        return;
                    }

                    // The user's menu data is read first; the matrix is then flushed so the data
                    // table holds the grid edits before the update reads it.
                    ProcessForceMenuGenerator processForceMenuGenerator =
                        new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(userCode).MenuData);

                    (form.Items.Item("menuCfgMtx").Specific as Matrix).FlushToDataSource();

                    // The XML file is written only when the update returns true, yet the form
                    // closes and the restart message appears either way.
                    if (processForceMenuGenerator.UpdateProcessForceMenuCollection(dataTable))
                    {
                        processForceMenuGenerator.SaveProcessForceMenuXmlDefinition(
                            ProcessForceMenuExtractor.GetXmlFilePath(userCode)
                            );
                    }
                    form.Close();
                    ConnectionHolder.Application.MessageBox(
                        Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"));
                }
                catch (Exception exception)
                {
                    // A failure while reading, updating or saving leaves the form open and shows
                    // the translated error followed by the exception message.
                    ConnectionHolder.Application.StatusBar.SetText(
                        String.Format("{0}: {1}",
                        Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError"),
                        exception.Message),
                        BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error
                        );
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int formHeight = ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int formWidth = ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                // A zero height or width is treated as unusable, so both values fall back to the
                // fixed 430 by 740.
                if (formHeight == 0 || formWidth == 0)
                {
                    rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(430, 740);
                }
                else
                {
                    rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(formHeight, formWidth);
                }
            }
            catch (Exception)
            {
                // Any failure reading the definition file uses the same fixed size.
                rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(430, 740);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only non-before events resize, and the flag is cleared by any resize event, so only
            // the first event after setup is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "menuCfgRct");
            }
            isFormResizedForInitialization = false;
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
