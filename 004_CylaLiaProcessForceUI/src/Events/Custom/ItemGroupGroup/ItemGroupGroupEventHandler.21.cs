/*
 * Handles SAP Business One item events for the form type "DORBEFEN_ItemGrpGrp". It cancels matrix
 * loads while a "Load" user data source counter is positive. When a listed item changes, it sends
 * the form's values through an item group group bean and back. It also keeps the "Rect" item sized
 * to the form. The form-load handler builds a RectangleResizer from the XML template's default
 * size, and the resize handler then uses it.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
    using CylaLia.ProcessForce.UI.Events.Helpers;

    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Set on construction and on form load so that the next resize-after event is skipped;
        /// every resize-after event clears it.
        /// </summary>
        private bool isFormResizedForInitialization;
        /// <summary>
        /// Created in OnFormLoadAfter, so OnFormResizeAfter expects a form load to have happened
        /// first.
        /// </summary>
        private RectangleResizer rectangleResizer;

        public ItemGroupGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var Form = itemEvent.CurrentForm;
            try
            {
                // Example: with Load at "2", this load is cancelled and Load becomes "1"; the next
                // is cancelled and sets "0"; the third goes through. A missing or non-numeric
                // value lands in the empty catch, and the load proceeds.
                int Load = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    Form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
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
            if (itemEvent.ItemChanged)
            {
                // Only changes to item IDs held in ItemsToValidate trigger the round trip.
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The bean reads the form and writes back to it, so the form shows the
                        // bean's view of the data. Any exception is shown as a short status bar
                        // error, and finally always unfreezes the form.
                        var uiudoBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                        ((uiudoBean as UIUDOBean)).LoadFromForm(form);
                        ((uiudoBean as UIUDOBean)).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                        return;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var xmlFormTemplatePath = Environment.CurrentDirectory +
                                          @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml";
                int originalFormHeight =
                    RectangleResizer.GetDefaultHeight(xmlFormTemplatePath, "DORBEFEN_ItemGrpGrp_");
                int originalFormWidth = RectangleResizer.GetDefaultWidth(xmlFormTemplatePath,
                    "DORBEFEN_ItemGrpGrp_");
                // If the template gives a zero height or width, or reading it throws, the resizer
                // falls back to 330 and 520.
                if (originalFormHeight == 0 || originalFormWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(originalFormHeight, originalFormWidth);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize, and only when the flag is clear, so the first
            // resize after construction or load is ignored.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var Form = itemEvent.CurrentForm;
                rectangleResizer.Resize(Form, new string[] { "Rect" });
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
            // Limits this handler to events from forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
