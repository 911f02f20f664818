/*
 * Drives the menu configurator form: Cancel closes it, and Save rebuilds the selected user's menu
 * from the form's data table. Save writes that menu's XML file only when the update reports a
 * change, then closes the form and shows a restart notice. On form load, a resizer is sized from
 * the form's XML definition. A flag makes the resize that follows construction or load go
 * unhandled.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    /// <summary>
    /// Handles item events for the menu configurator form; HandleEvent limits it to forms of type
    /// DORBEFEN_MenuConfig.
    /// </summary>
    [EnableEvent("DORBEFEN_MenuConfig")]
    class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler()
        {
            // Set so that the first resize event, raised while the form is still being set up, is
            // ignored by OnFormResizeAfter.
            this.isFormResizedForInitialization = true;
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
                    var oForm = itemEvent.CurrentForm;
                    var menuCfgDt = oForm.DataSources.DataTables.Item("menuCfgDt");
                    var userCode = oForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // With no user selected, only an error is shown and the form stays open.
                    if (string.IsNullOrEmpty(userCode))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    else
                    {
                        // The generator starts from the selected user's current menu data, so
                        // table rows are applied on top of that menu.
                        ProcessForceMenuGenerator processForceMenuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(userCode).MenuData);
                        var menuMtx = oForm.Items.Item("menuCfgMtx").Specific as Matrix;
                        // Flushes matrix edits into menuCfgDt before it is read; without this,
                        // values still in the cells would be missed.
                        menuMtx.FlushToDataSource();
                        // The XML is written only when the update returns true; the form closes
                        // and the notice appears either way.
                        if (processForceMenuGenerator.UpdateProcessForceMenuCollection(menuCfgDt))
                        {
                            processForceMenuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(userCode));
                        }
                        oForm.Close();
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK");
                    }
                }
                catch (Exception ex)
                {
                    // Failures in extraction, update or saving are reported with the exception
                    // text, and the form stays open.
                    ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError"), ex.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                // A zero height or width counts as no usable size, so 430 by 740 is used, as it is
                // when reading throws.
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(430, 740);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(430, 740);
            }
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared on every call, so each arming skips exactly one resize.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "menuCfgRct" });
            }
            this.isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
