/*
 * Handles item events for forms of type DORBEFEN_MenuConfig. Cancel closes the form. Save copies
 * the matrix edits into a data table and rewrites the selected user's menu XML file. Load and
 * resize keep the menuCfgRct item scaled to the form. The isFormResizedForInitialization flag
 * links load and resize, so the resize that follows construction or load is skipped and only later
 * after-action resizes call rectangleResizer.Resize.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Database;
using CylaLia.Core.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.FormSettings;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.Core.UI.UserForms;
using CylaLia.Core.UI.UserForms.ChooseFromList;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.SystemEvents;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MenuConfig")]
    partial class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler()
        {
            // Starting true means the first resize event after construction does not call Resize.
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
                    DataTable menuCfgDt = form.DataSources.DataTables.Item("menuCfgDt");
                    string selectedUserName = form.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // An empty user code stops the save before any menu data is read or written,
                    // and the form stays open.
                    if (string.IsNullOrEmpty(selectedUserName))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(
                            Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    // The extractor loads the user's current menu data, which becomes the
                    // generator's starting collection.
                    ProcessForceMenuGenerator processForceMenuGenerator =
                        new ProcessForceMenuGenerator(
                            new ProcessForceMenuExtractor(selectedUserName).MenuData);
                    Matrix menuCfgMatrix = form.Items.Item("menuCfgMtx").Specific as Matrix;
                    // This pushes unsaved matrix cell edits into menuCfgDt, which is read next;
                    // without it the update would see stale values.
                    menuCfgMatrix.FlushToDataSource();
                    // The XML file is written only when the update returns true, but the form
                    // still closes and the restart message still shows.
                    if (processForceMenuGenerator.UpdateProcessForceMenuCollection(menuCfgDt))
                    {
                        processForceMenuGenerator.SaveProcessForceMenuXmlDefinition(
                            ProcessForceMenuExtractor.GetXmlFilePath(selectedUserName));
                    }
                    form.Close();
                    ConnectionHolder.Application.MessageBox(
                        Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");
                }
                catch (Exception exception)
                {
                    // Any exception from loading, updating or saving is shown in the status bar,
                    // and the form stays open because Close is skipped.
                    ConnectionHolder.Application.StatusBar.SetText(
                    $"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {exception.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                string displayMenuCfgFormCodePath = @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml";
                // The default size is read from the form definition XML under the current
                // directory, using the given prefix.
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + displayMenuCfgFormCodePath,
                    "DORBEFEN_MenuConfig_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + displayMenuCfgFormCodePath,
                    "DORBEFEN_MenuConfig_");
                // If either dimension is zero, the size falls back to 430 by 740, the same as when
                // an exception occurs.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(430, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(430, 740);
            }
            // Setting the flag again makes the resize fired while the form opens skip Resize.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // After load sets the flag, the first resize is skipped and clears it, and the second
            // after-action resize scales menuCfgRct.
            bool isFormResized = !itemEvent.BeforeAction && !isFormResizedForInitialization;
            if (isFormResized)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new[] { "menuCfgRct" });
            }
            // The flag is cleared on every call, including before-action events.
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Returns true only for the form type also named in the EnableEvent attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
