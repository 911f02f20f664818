/*
 * Handles item events for the "DORBEFEN_MenuConfig" form. Cancel closes the form. Save copies the
 * matrix edits into the data table, rebuilds the selected user's menu collection and, if it
 * changed, writes that user's XML file, then asks for a restart. Form load sets the resize size
 * from the form's XML file. The isFormResizedForInitialization flag makes the handler skip one
 * resize event after construction or load.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu.MenuConfigurator;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator {
    [EnableEvent("DORBEFEN_MenuConfig")]
    class MenuConfiguratorEventHandler : ApplicationItemEvent {
        /// <summary>
        /// Starting with the flag set means the first resize event does not rescale the form.
        /// </summary>
        public MenuConfiguratorEventHandler() {
            isFormResizedForInitialization = true;
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent) {
            if (itemEvent.ItemUID == "cancelBtn") {
                itemEvent.CurrentForm.Close();
            } else if (itemEvent.ItemUID == "saveBtn") {
                try {
                    var currentForm = itemEvent.CurrentForm;
                    var menuCfgDt = currentForm.DataSources.DataTables.Item("menuCfgDt");
                    var selectedUserCode = currentForm.DataSources.UserDataSources.Item("usrCodUds").ValueEx;

                    // With no user selected, an error is shown and nothing is saved. The form
                    // stays open.
                    if (string.IsNullOrEmpty(selectedUserCode)) {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        return;
                    }

                    // The generator starts from the user's current menu data. The matrix is
                    // flushed first so menuCfgDt holds the on-screen edits before
                    // UpdateProcessForceMenuCollection reads it.
                    var currentUserMenuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(selectedUserCode).MenuData);
                    (currentForm.Items.Item("menuCfgMtx").Specific as Matrix).FlushToDataSource();

                    // The XML file is written only when the update returns true. The form closes
                    // and the restart message appears either way.
                    if (currentUserMenuGenerator.UpdateProcessForceMenuCollection(menuCfgDt)) {
                        currentUserMenuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(selectedUserCode));
                    }

                    currentForm.Close();
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");
                } catch (Exception ex) {
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            int height;
            int width;

            try {
                height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");

                // If either dimension is zero, both fall back to 430 high and 740 wide, the same
                // fallback used when reading the XML throws.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(430, 740);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            } catch (Exception) {
                rectangleResizer = new RectangleResizer(430, 740);
            }

            // This flag makes the resize event that follows the load skip rescaling.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent) {
            // The rectangle is rescaled only on after-action events once the flag is clear. The
            // flag is cleared on every call, so each resize after the skipped one rescales.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization) {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "menuCfgRct" });
            }

            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent) {
            // This handler acts only on forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
