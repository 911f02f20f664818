/*
 * Handles SAP Business One UI item events for the "DORBEFEN_ItemGrpGrp" form type. It skips matrix
 * loads while a "Load" counter on the form is positive. It rebuilds the form through an item group
 * group document when a listed item's value changes. It rescales the "Rect" item when the form is
 * resized. OnFormLoadAfter builds the resizer from the form XML's default size, so resizes depend
 * on it having run. The isFormResizedForInitialization flag, shared by load and resize, makes the
 * first resize after construction or load do nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler() : base()
        {
            // Starting true makes the first OnFormResizeAfter skip resizing, because
            // rectangleResizer is assigned only in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            // Item UIDs whose changed value triggers the reload in OnValidateAfter.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // "Load" counts matrix loads to suppress: each one cancels the event and
                // decrements it, so a value of 2 skips the next two loads. A missing source or
                // non-numeric value throws, is ignored, and the load proceeds.
                int load = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing hides the intermediate redraws; the finally block unfreezes the
                    // form even when loading fails, and the error goes to the status bar.
                    form.Freeze(true);

                    // Reads the form into a fresh document and writes it straight back, so the
                    // form shows the values as the document holds them.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\" + "DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\" + "DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                // A zero dimension read from the form file, or any failure reading it, falls back
                // to a height of 330 and a width of 520.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Skips the before-action pass and the first resize after load; the flag is then
            // cleared so later resizes apply.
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
            // Limits this handler to forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
