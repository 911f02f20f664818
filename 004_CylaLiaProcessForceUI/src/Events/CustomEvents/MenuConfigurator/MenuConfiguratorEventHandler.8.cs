/*
 * Handles SAP Business One UI events for the menu configurator form, and only for forms of type
 * DORBEFEN_MenuConfig, as HandleEvent checks. The cancel button closes the form. The save button
 * writes the matrix edits into the form's data table, rebuilds the selected user's menu from it,
 * and saves it as XML. On load, a resizer is sized from the form's XML definition. Later resize
 * events reposition the rectangle item through that resizer, and a shared flag makes the first
 * resize after construction or load skip this.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Menu.MenuConfigurator;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [extreeme]
    [EnableEvent("DORBEFEN_MenuConfig")]
    class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler() : base()
        {
            // Starts true so the first resize event is not applied to the rectangle.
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
                        Form form = itemEvent.CurrentForm;
                        DataTable dataTable = form.DataSources.DataTables.Item("menuCfgDt");
                        string userCode = form.DataSources.UserDataSources.Item("usrCodUds").ValueEx;
                        // With no user selected, an error shows on the status bar and the form
                        // stays open without saving.
                        if (string.IsNullOrEmpty(userCode))
                        {
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            return;
                        }
                        // The generator starts from the user's current menu data. The matrix is
                        // then flushed so its unsaved edits reach the data table before that table
                        // is applied.
                        ProcessForceMenuGenerator pfMenuGenerator = new ProcessForceMenuGenerator(new ProcessForceMenuExtractor(userCode).MenuData);
                        (form.Items.Item("menuCfgMtx").Specific as Matrix).FlushToDataSource();
                        // The XML file is written only when the update reports true, but the form
                        // closes and the restart notice appears either way.
                        if (pfMenuGenerator.UpdateProcessForceMenuCollection(dataTable))
                        {
                            pfMenuGenerator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(userCode));
                        }
                        form.Close();
                        ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"));
                    }
                    catch (Exception ex)
                    {
                        // Any failure while saving leaves the form open and shows the translated
                        // error with the exception message.
                        ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {ex.Message}", BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both dimensions come from the form definition file under the working directory.
                int defaultHeight = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                int defaultWidth = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                // A zero in either dimension uses the fixed 430 by 740 size, so a height of 0 with
                // a width of 800 still gives 430 by 740.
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
                // A failure while reading the file falls back to the same fixed size.
                rectangleResizer = new RectangleResizer(430, 740);
            }
            // Set after loading so the resize that follows is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events, and only once the initial skip has been
                // used.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "menuCfgRct");
                }

                // Cleared on every call, so only the first resize event after initialization is
                // skipped.
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
