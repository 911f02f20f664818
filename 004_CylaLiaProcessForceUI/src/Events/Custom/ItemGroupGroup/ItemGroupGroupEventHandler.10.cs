/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemGrpGrp". Matrix
 * loads are cancelled while the form's "Load" user data source holds a positive count. A change to
 * a watched item reloads the form through an ItemGroupGroup document bean. The "Rect" item is
 * resized whenever the form is resized, except for the first resize after construction or load.
 * ItemsToValidate starts empty here, so the validate path does nothing until items are added.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Set so that the first resize event does not trigger a resize; OnFormResizeAfter
            // clears it.
            this.isFormResizedForInitialization = true;

            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Each positive count cancels one matrix load and then decrements. For example,
                // "2" cancels two loads and ends at "0". A missing source or a non-numeric value
                // is swallowed, and the load goes ahead.
                int loadBefore = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadBefore > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadBefore - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing during the reload; the finally block
                    // unfreezes it even when the bean throws.
                    form.Freeze(true);
                    // The bean reads the form's current values and writes its state back to the
                    // form.
                    var uiuobItemGrpGrp = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (uiuobItemGrpGrp as API.Core.UIUDOBean).LoadFromForm(form);
                    (uiuobItemGrpGrp as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Failures appear only as a short error in the status bar and are not
                    // rethrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);

                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                int heightFormXml = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int widthFormXml = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                // A zero height or width from the form XML, or any exception, falls back to 330
                // high by 520 wide.
                if (heightFormXml == 0 || widthFormXml == 0)
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                {
                    this.rectangleResizer = new Helpers.RectangleResizer(heightFormXml, widthFormXml);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Resizes only on the after-action. Because the flag is cleared on every call, only
            // the first resize after load is skipped.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;

                rectangleResizer.Resize(form, new string[] { "Rect" });
            }
            this.isFormResizedForInitialization = false;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // This check limits every handler above to this form type.
            var returnValue = itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            return returnValue;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
