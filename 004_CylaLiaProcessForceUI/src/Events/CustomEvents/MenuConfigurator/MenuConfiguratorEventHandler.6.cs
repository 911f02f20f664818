/*
 * Drives the user menu configurator form. Cancel closes it. Save flushes the matrix into its data
 * table, rebuilds the selected user's ProcessForce menu from that table and writes the menu XML
 * when the update reports a change. On load it reads the default form size from the form's XML
 * definition. Later resizes stretch the "menuCfgRct" rectangle. The isFormResizedForInitialization
 * flag is shared by load and resize so that the next resize after construction or load is skipped.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [EnableEvent("DORBEFEN_MenuConfig")]
    class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler() : base()
        {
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
                    DataTable formMenuDatatable = form.DataSources.DataTables.Item("menuCfgDt");

                    string currentUsername = form.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                    // With no user selected, an error is shown and the form stays open.
                    if (string.IsNullOrEmpty(currentUsername))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    else
                    {
                        // The generator starts from the user's existing menu data, so the table
                        // edits are applied on top of it.
                        ProcessForceMenuGenerator processForceMenuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(currentUsername).MenuData);
                        (form.Items.Item("menuCfgMtx").Specific as Matrix).FlushToDataSource();
                        // The XML is written only when the update returns true, but the form
                        // closes and the restart notice appears either way.
                        if (processForceMenuGenerator.UpdateProcessForceMenuCollection(formMenuDatatable))
                        {
                            processForceMenuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(currentUsername));
                        }
                        form.Close();
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");
                    }
                }
                catch (Exception e)
                {
                    // Any failure while saving leaves the form open with the error text.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {e.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    return;
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\MenuConfigurator\\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");

                // A zero for either dimension is treated as missing, so height 0 and width 800
                // still fall back to 430 by 740.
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
                rectangleResizer = new RectangleResizer(430, 740);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The flag is cleared after every resize event, so only the one resize right after
            // load is ignored.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;

                rectangleResizer.Resize(form, new string[] { "menuCfgRct" });
            }

            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
