/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp", as
 * checked in HandleEvent. Form load builds a RectangleResizer from default sizes read from the
 * form's XML. The flag isFormResizedForInitialization makes the first resize after construction or
 * load skip resizing. Validation of a listed item round-trips the form through an ItemTextGroup
 * document bean. A "Load" counter in a user data source cancels matrix loads while it is positive.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.Core.UI.Extensions;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.BaseLayer.Extensions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Handlers;
using CylaLia.Core.DataBinding.Formatting;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so the first resize event, raised while the form is being set up, does
            // not resize items.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // If the data source is missing or its value is not numeric, the empty catch lets
                // the matrix load proceed unchanged.
                int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (Load > 0)
                {
                    // Example: with Load at 2, this load is cancelled and 1 is stored; the next is
                    // cancelled and 0 stored; the third proceeds.
                    SetBubbleEvent(false);

                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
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
            // The list starts empty, so only item IDs later added to ItemsToValidate trigger the
            // reload.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // The form stays frozen during the load-from-form and load-to-form round trip;
                    // finally unfreezes it even after an error.
                    form.Freeze(true);

                    var it = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (it as UIUDOBean).LoadFromForm(form);
                    (it as UIUDOBean).LoadToForm(form);
                }
                catch (Exception exx)
                {
                    ConnectionHolder.Application.StatusBar.SetText(exx.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A zero in either dimension, or an exception while reading, falls back to height
                // 330 and width 520.
                if (height == 0 || width == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Rearms the skip so the resize that follows loading does not move items.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction)
            {
                if (!this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, new string[] { });
                }
            }
            // Cleared after every resize event, so only the first one after load or construction
            // is skipped.
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }

}
