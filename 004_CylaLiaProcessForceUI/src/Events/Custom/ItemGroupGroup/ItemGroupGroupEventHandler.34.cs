/*
 * Handles item events for DORBEFEN_ItemGrpGrp forms. It skips matrix loads while the form's "Load"
 * user data source holds a positive count. When a changed item listed in ItemsToValidate passes
 * validation, it refreshes the form from a new item-group-group object. On resize, it resizes the
 * "Rect" area. Form load reads a default height and width from the form's XML definition to build
 * the RectangleResizer. The isFormResizedForInitialization flag, set in the constructor and on
 * form load, makes the next resize event skip resizing.
 */
using CylaLia.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using System.Collections.Generic;
using System;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
   internal partial class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            // ItemsToValidate starts empty, so OnValidateAfter refreshes only for UIDs added to
            // it.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var activeForm = itemEvent.CurrentForm;
            try
            {
                // "Load" works as a countdown: while it is positive, each matrix load is cancelled
                // and the value drops by one. Any exception while reading or writing it is
                // swallowed, and the load proceeds.
                int load = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The refresh runs only when the item's value changed and its UID is in
            // ItemsToValidate; all other validations pass through.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var activeForm = itemEvent.CurrentForm;
                try
                {
                    activeForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (udo as UIUDOBean).LoadFromForm(activeForm);
                    (udo as UIUDOBean).LoadToForm(activeForm);
                }
                catch (Exception ex)
                {

                    // Refresh errors are shown only as a short error on the status bar.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                }
                finally
                {
                    activeForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Height and width are read with the same XML path and prefix. A result of 0 for
                // either one, or any exception, falls back to a height of 330 and a width of 520.
                var defaultHeight = RectangleResizer.GetDefaultHeight( Environment.CurrentDirectory+ @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch(Exception ex)
            {
                rectangleResizer = new RectangleResizer(330, 520); //default height for resizable part of the form            
            }

            // The flag set here makes OnFormResizeAfter skip the resize event that follows the
            // load.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {         
            // The flag is cleared on every call, so only one event is skipped. For example, after
            // a load, the first resize is ignored and the second resizes "Rect".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var activeForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(activeForm, "Rect");
            }

            isFormResizedForInitialization = false;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events whose FormTypeEx is exactly "DORBEFEN_ItemGrpGrp" reach these handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
