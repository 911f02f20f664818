/*
 * Handles SAP Business One item events for the form type "DORBEFEN_ItemGrpGrp". It suppresses
 * matrix loads while a "Load" counter is positive, re-syncs the form through an item group group
 * document when a listed item changes, and stretches the "Rect" item when the form is resized. The
 * flag isFormResizedForInitialization is shared by the constructor, form load and resize handlers,
 * so the first resize after a load is ignored.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Application = CylaLia.Core.Connection.ConnectionHolder;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal partial class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starting as true makes the first resize event skip resizing.
            isFormResizedForInitialization = true;
            // While this list is empty, OnValidateAfter does nothing until item UIDs are added to
            // it.
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts how many matrix loads to block, and each blocked load lowers it by
                // one. For example, a value of 2 blocks two loads and lets the third through. A
                // missing or non-numeric value is swallowed by the catch, so the load proceeds.
                int i = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (i > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (i - 1).ToString();
                    return;
                }
            }
            catch { }
        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only changed items whose UID is listed trigger the re-sync.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws during the reload, and the finally block unfreezes
                    // the form even when loading fails.
                    form.Freeze(true);
                    // The form's values are read into a new document object and then written back
                    // to the same form.
                    CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup order = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes._ItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (order as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (order as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception ex)
                {
                    // Any failure is shown only as a short error in the status bar.
                    Application.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                // The default size is read from the form XML under the current directory. If
                // either value is 0, or reading throws, the resizer falls back to 330 by 520.
                int setupDefaultHeight = ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int setUpDefaultWidth = ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                if (setupDefaultHeight == 0 || setUpDefaultWidth == 0)
                    rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(setupDefaultHeight, setUpDefaultWidth);
            }
            catch (System.Exception)
            {
                rectangleResizer = new ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
            }
            // The resize that follows loading must not apply the new resizer.
            isFormResizedForInitialization = true;

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes are handled, and the flag is cleared on every call, so
            // only the next resize is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "Rect" });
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
            // This limits the handler to this single form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
