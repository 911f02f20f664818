/*
 * Handles item events for the menu configurator form: it closes the form on cancel, saves on save,
 * and sizes the form's rectangle. Saving reads the selected user from a user data source and
 * flushes the matrix into its data table. It then builds a menu generator from that user's
 * extracted menu data and writes the XML definition only when the collection update returns true.
 * Loading builds the resizer from default sizes in the form XML. The shared
 * isFormResizedForInitialization flag makes the resize handler skip the first resize after
 * construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using BoFormItemTypes = SAPbouiCOM.BoFormItemTypes;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [EnableEvent(FormTypeStrings.MENU_CONFIGURATOR_FORM_UID)]
    [Log]
    partial class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler() 
        { 
            // Set here and again in OnFormLoadAfter so that the first after-resize event does not
            // move the rectangle.
            isFormResizedForInitialization = true;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "cancelBtn")
                {
                    itemEvent.CurrentForm.Close();
                    return;
                }

                if (itemEvent.ItemUID == "saveBtn")
                {
                    try
                    {
                        Form MenuConfigForm = itemEvent.CurrentForm;
                        DataTable menuCfgDt = MenuConfigForm.DataSources.DataTables.Item("menuCfgDt");
                        // An empty login means no user is selected, so the handler stops before
                        // any menu data is read or any file is written.
                        string selectedUserLogin = MenuConfigForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                        if (string.IsNullOrEmpty(selectedUserLogin))
                        {
                            ConnectionHolder.Application.StatusBar.SetText
                                (Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"),
                                BoMessageTime.bmt_Short,
                                BoStatusBarMessageType.smt_Error);
                            return;
                        }

                        var mg = new ProcessForceMenuGenerator(
                                 new ProcessForceMenuExtractor(selectedUserLogin).MenuData);
                        (MenuConfigForm.Items.Item("menuCfgMtx").Specific as Matrix).FlushToDataSource();
                        // The XML file is written only when the update returns true. The form
                        // still closes and the restart message still shows when it returns false.
                        if (mg.UpdateProcessForceMenuCollection(menuCfgDt))
                        {
                            mg.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(selectedUserLogin));
                        }

                        MenuConfigForm.Close();
                        ConnectionHolder.Application.MessageBox
                            (Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"),
                            1, "OK");
                    }
                    catch (System.Exception ex)
                    {
                        // A failure while extracting, updating or saving leaves the form open and
                        // shows the exception text after the translated message.
                        ConnectionHolder.Application.StatusBar.SetText
                            ($"{ Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {ex.Message}",
                            BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }
                }
                return;
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height;
                int width;
                try
                {
                    // Height and width are read from the same form XML with the same prefix,
                    // relative to the process's current directory.
                    height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                    width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");

                    // A zero in either dimension counts as missing, so both fall back to the
                    // default of 430 for height and 740 for width.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(430, 740);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (System.Exception)
                {
                    // If reading the XML throws, the same 430 by 740 default is used.
                    rectangleResizer = new RectangleResizer(430, 740);
                }
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // For example, right after load the flag is true, so the first after-resize event
                // skips Resize and clears the flag. Later after-resize events then resize
                // menuCfgRct.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "menuCfgRct");
                }
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for this form type, so these handlers are not called for events
            // from other forms.
            return itemEvent.FormTypeEx == CustomEvents.FormTypeStrings.MENU_CONFIGURATOR_FORM_UID;
        }
    }
}
