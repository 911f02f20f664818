/*
 * Handles UI events for forms of type "DORBEFEN_ItemGrpGrp". It cancels matrix loads while a
 * "Load" counter on the form is positive, and rebuilds the form through an item group group
 * document when a listed item changes. It also resizes the "Rect" item when the form is resized.
 * OnFormLoadAfter must run before a resize is handled, because it creates rectangleResizer. A
 * shared flag makes the first resize after construction or load skip resizing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Set to true so that the first OnFormResizeAfter call only clears the flag and does
            // not resize.
            isFormResizedForInitialization = true;
            // The list is empty, so OnValidateAfter acts only after item UIDs are added here.
            ItemsToValidate = new System.Collections.Generic.List<string>() { };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var predictedForm = itemEvent.CurrentForm;
            try
            {
                // Each positive value cancels one matrix load and lowers the counter by one, so
                // "2" cancels the next two loads. A missing data source or a non-numeric value
                // throws, the exception is swallowed, and the load goes ahead.
                if (System.Convert.ToInt32(predictedForm.DataSources.UserDataSources.Item("Load").Value) > 0)
                {
                    SetBubbleEvent(false);
                    predictedForm.DataSources.UserDataSources.Item("Load").Value = (System.Convert.ToInt32(predictedForm.DataSources.UserDataSources.Item("Load").Value) - 1).ToString();
                }
            }
            catch (System.Exception) { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel has an empty body, so a pressed item causes no change.
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {

                var form = itemEvent.CurrentForm;

                try
                {
                    form.Freeze(true);
                    // Loading the document from the form and writing it back to the form refreshes
                    // the shown values. Freeze stops redraws during this, and finally releases it
                    // even when an error is shown.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    var ug = doc as UIUDOBean;
                    ug.LoadFromForm(form);
                    ug.LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    ((SAPbouiCOM.IStatusBar)ConnectionHolder.Application.StatusBar).SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                var width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                // A zero height or width, or any exception while reading the XML, falls back to
                // 330 by 520.
                if (height == 0 || width == 0) rectangleResizer = new RectangleResizer(330, 520);
                else rectangleResizer = new RectangleResizer(height, width);
            }
            catch (System.Exception) { rectangleResizer = new RectangleResizer(330, 520); }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var catchForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(catchForm, new[] { "Rect" });
            }
            // The flag is cleared on every call, so only the first resize after a load is skipped.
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
            // Only events from forms whose FormTypeEx matches exactly reach these handlers.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
