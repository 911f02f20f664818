/*
 * Handles the "DORBEFEN_MenuConfig" form. Cancel closes it. Save writes the matrix edits back to
 * its data table and stores a per-user menu XML definition. Resizing fits the "menuCfgRct" item to
 * the form. The constructor and the load and resize handlers share the
 * isFormResizedForInitialization flag, so one resize event after arming is skipped.
 */
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;

using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Menu.MenuConfigurator;

namespace CylaLia.ProcessForce.UI.Events.CustomEvents.MenuConfigurator
{
    [EnableEvent("DORBEFEN_MenuConfig")]
    // ReSharper disable once UnusedMember.Global
    internal class MenuConfiguratorEventHandler : ApplicationItemEvent
    {
        public MenuConfiguratorEventHandler()
        {
            // Starts true so the first OnFormResizeAfter call only clears the flag instead of
            // resizing.
            isFormResizedForInitialization = true;
        }
         
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the cancel and save buttons are handled; presses on any other item do nothing.
            if (itemEvent.ItemUID != "cancelBtn" && itemEvent.ItemUID != "saveBtn") return;

            if (itemEvent.ItemUID == "cancelBtn")
            {
                itemEvent.CurrentForm.Close();
                return;
            }

            if (itemEvent.ItemUID == "saveBtn")
            {                

                try
                {   
                    var form = itemEvent.CurrentForm;
                    var sapDt = form.DataSources.DataTables.Item("menuCfgDt");
                    var selectedUserCode = form.DataSources.UserDataSources.Item("usrCodUds").ValueEx;

                    // An empty user code means no user was picked, so nothing is extracted or
                    // saved.
                    if(string.IsNullOrEmpty(selectedUserCode))
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_NoUserSelectedError"), SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        return;
                    }

                    var extractor = new ProcessForceMenuExtractor(selectedUserCode);
                    var generator = new ProcessForceMenuGenerator(extractor.MenuData);
                    (form.Items.Item("menuCfgMtx").Specific as SAPbouiCOM.Matrix).FlushToDataSource();

                    // The matrix was flushed just before this, so cell edits reach sapDt. The XML
                    // file is written only when the update reports true.
                    if (generator.UpdateProcessForceMenuCollection(sapDt))
                    {
                        generator.SaveProcessForceMenuXmlDefinition(ProcessForceMenuExtractor.GetXmlFilePath(selectedUserCode));
                    }

                    // The form closes and the restart notice appears even when the update returned
                    // false.
                    form.Close();
                    ConnectionHolder.Application.MessageBox(Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_ProcessForceRestartInfo"), 1, "OK", "", "");

                } 
                catch(Exception ex)
                {
                    // An exception from the lookups, the flush or the save is shown on the status
                    // bar with its message, and the form stays open.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_MenuConfigurator_XmlFileSaveExceptionError")}: {ex.Message}", SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
            }
        }

        public override   void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes come from the form's XML definition. A zero in either one, or any
                // exception, falls back to 430 by 740.
                var resizerManualHeight =  RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");
                var resizerManualWidth =  RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\MenuConfigurator\DORBEFEN_MenuConfiguratorForm.xml", "DORBEFEN_MenuConfig_");


                if (resizerManualHeight == 0 || resizerManualWidth == 0)
                    rectangleResizer = new RectangleResizer(430, 740);
                else
                    rectangleResizer = new RectangleResizer(resizerManualHeight,resizerManualWidth);
     
            }
            catch(Exception)
            {
                rectangleResizer = new RectangleResizer(430, 740);
            }
            // Re-arms the flag so that the resize event following the load is skipped.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID,ref PItemEvent itemEvent)
        {
            // Resizes only on after-action events once the flag is clear. Every call clears the
            // flag, so each arming skips exactly one event.
            if(!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {                
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new []{ "menuCfgRct" });
            }
            isFormResizedForInitialization = false;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_MenuConfig";
        }
    }
}
