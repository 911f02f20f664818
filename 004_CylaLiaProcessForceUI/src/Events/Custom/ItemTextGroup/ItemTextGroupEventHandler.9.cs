/*
 * Handles UI events for forms of type DORBEFEN_ItemTxtGrp: it holds back matrix loads while a
 * counter is pending, round-trips the form through an item text group document when a tracked item
 * changes, and keeps the layout resized. OnFormLoadAfter builds rectangleResizer, which
 * OnFormResizeAfter then uses, so a form load must come before the first resize that is acted on.
 * The isFormResizedForInitialization flag is shared by these two handlers so that one resize is
 * skipped.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source works as a countdown. A value of 2 stops the next
                // two matrix loads from bubbling, going 2, then 1, then 0. A missing or
                // non-numeric value throws, and the empty catch lets the load go ahead.
                var needAdds = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (needAdds > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (needAdds - 1).ToString();
                }
            }
            catch
            {
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only edits to item UIDs listed in ItemsToValidate trigger the reload. Unchanged
            // validations do nothing.
            if(itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repainting while the form is read and rewritten. The finally
                    // block unfreezes it even when the document call fails and the error goes to
                    // the status bar.
                    form.Freeze(true);
                    var docOrder = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup;

                    (docOrder as API.Core.UIUDOBean).LoadFromForm(form);
                    (docOrder as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                var defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // If the form XML yields a zero height or width, or any exception is thrown, the
                // size falls back to 330 by 520.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight: 330, defaultWidth: 520);
                else
                    rectangleResizer = new Helpers.RectangleResizer(defaultHeight: defaultHeight, defaultWidth: defaultWidth);
            }
            catch (System.Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(defaultHeight: 330, defaultWidth: 520);
            }
            
            // Setting the flag skips the next resize, which is the one raised while the form is
            // being built.
            isFormResizedForInitialization = true;
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form);
            }
            // The flag is cleared on every call, including one with BeforeAction set. After it is
            // cleared, each later after-action resize is applied.
            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

    public override bool HandleEvent(ref PItemEvent itemEvent)
        {
          // This handler claims only events from its own form type.
          return  itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
