/*
 * Handles button, load and resize events for forms of type "DORBEFEN_MenuConfig". Saving reads a
 * user code, flushes the configuration matrix into its data table and rebuilds that user's menu
 * collection from it. The XML file is written only when that update returns true; the form then
 * closes and the user is told to restart. Loading reads the form's default size from its XML
 * definition to build a resizer. The isFormResizedForInitialization flag makes the first resize
 * event after construction or load skip resizing.
 */
using CylaLia.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MenuConfig")]
    class MenuConfiguratorEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {

        public MenuConfiguratorEventHandler()
        {
            // Starting true makes the first OnFormResizeAfter skip the rectangle resize.
            this.isFormResizedForInitialization = true;
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "cancelBtn")
                {
                    itemEvent.CurrentForm.Close();
                }
                else if (itemEvent.ItemUID == "saveBtn")
                {
                    try
                    {
                        var oForm = itemEvent.CurrentForm;
                        var menuCfgDt = oForm.DataSources.DataTables.Item("menuCfgDt");
                        var usrCode = oForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;

                        // An empty user code stops the save with a status-bar error and leaves the
                        // form open.
                        if (string.IsNullOrEmpty(usrCode))
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            return;
                        }
                        
                        // The generator is seeded with the menu data extracted for this user.
                        var menuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(usrCode).MenuData);
                        (oForm.Items.Item("menuCfgMtx").Specific as Matrix).FlushToDataSource();
                        // FlushToDataSource above copies edited matrix cells into menuCfgDt, so
                        // the update sees the user's edits.
                        if (menuGenerator.UpdateProcessForceMenuCollection(menuCfgDt))        
                        {
                            menuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(usrCode));
                        }
                        // Closing and the restart message happen even when the update returned
                        // false and nothing was written.
                        oForm.Close();
                        CylaLia.Core.Connection.ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");
                    }
                    catch (Exception ex)
                    {
                        // A failure in extraction, flush, update or save lands here and skips the
                        // close, so the form stays open. The message is the translated prefix, a
                        // colon, then the exception text.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                int height;
                int width;

                try
                {
                    // Both sizes come from the form XML under the working directory, looked up
                    // with the prefix "DORBEFEN_MenuConfig_". A zero in either value, or any
                    // exception, falls back to height 430 and width 740.
                    height = ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                    width = ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");

                    //wartości domyślne, gdy wartości dla formularza nie zostaną odnalezione
                    if (height == 0 || width == 0)
                        rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(430, 740);
                    else
                        rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);
                }
                catch (Exception)
                {

                    rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(430, 740);
                }

                // Re-arms the skip so the resize raised while the form opens does not resize the
                // rectangle.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every event, so only one event is skipped. For example,
                // after load the first resize is skipped and the second resizes "menuCfgRct".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, "menuCfgRct");
                }

                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for forms of this type, the same value as the EnableEvent
                // attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
