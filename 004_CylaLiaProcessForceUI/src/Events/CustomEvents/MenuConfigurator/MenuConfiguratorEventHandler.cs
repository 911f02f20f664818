/*
 * Handles the events of the menu configurator form. Cancel closes the form. Save writes the menu
 * layout edited in the matrix for the chosen user. Form load builds a RectangleResizer from sizes
 * read from the form XML and sets a flag so the next resize event is skipped. Later resize events
 * then resize the "menuCfgRct" item. Only events whose form type is "DORBEFEN_MenuConfig" reach
 * these handlers.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MenuConfig")]
    internal class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so that a resize event arriving before OnFormLoadAfter has created
        /// rectangleResizer does not use it.
        /// </summary>
        public MenuConfiguratorEventHandler() : base() => isFormResizedForInitialization = true;

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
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
                    var currentForm = itemEvent.CurrentForm;
                    var menuCollectionDt = currentForm.DataSources.DataTables.Item("menuCfgDt");
                    var usrCodUds = currentForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // With no user code there is no file path to save to, so the method stops here
                    // and the form stays open.
                    if (string.IsNullOrEmpty(usrCodUds))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    var menuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(usrCodUds).MenuData);
                    var matrix = currentForm.Items.Item("menuCfgMtx").Specific as SAPbouiCOM.Matrix;
                    // The matrix edits are flushed into the data table before the generator reads
                    // it; otherwise the generator would see the values from before the edits.
                    matrix.FlushToDataSource();
                    // The XML file is written only when the update returns true, but the form
                    // closes and the restart notice is shown either way.
                    if (menuGenerator.UpdateProcessForceMenuCollection(menuCollectionDt))
                    {
                        menuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(usrCodUds));
                    }
                    currentForm.Close();
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");
                }
                catch (Exception e)
                {
                    // Any failure in the save steps leaves the form open and shows the exception
                    // message after the translated error text.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {e.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                // A zero from either lookup means no usable size was read, so both dimensions fall
                // back to 430 by 740, the same as when the lookup throws.
                if (defaultHeight == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(430, 740); // formDefaultSize
                }
                else
                {
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(430, 740); // formDefaultSize
            }
            // The resize that follows loading is marked to be skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes that come after the initial one are handled. The flag
            // clears on every resize event, so only the first one is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var currentForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(currentForm, new string[] { "menuCfgRct" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) => itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
    }
}
