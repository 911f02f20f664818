/*
 * Handles UI events for forms of type DORBEFEN_ItemTxtGrp. Form load builds a RectangleResizer
 * from sizes read from the form's XML definition, and later resize events use it, with
 * isFormResizedForInitialization skipping the first resize after construction or load. Validating
 * a listed item passes form data through an item text group document bean, and a "Load" counter on
 * the form cancels matrix loads while it stays positive.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using ApplicationHolder = CylaLia.Core.Connection.ConnectionHolder;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize is skipped; ItemsToValidate holds the item UIDs
        /// that trigger the validation round trip.
        /// </summary>
        public ItemTextGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<String>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form activeForm = ApplicationHolder.Application.Forms.ActiveForm;
            try
            {
                // With "Load" at "2", two loads call SetBubbleEvent(false) and lower it to "1"
                // then "0", and the third proceeds. A missing data source or non-numeric value is
                // swallowed by the empty catch, leaving the event untouched.
                int LoadCounter = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                if (LoadCounter > 0)
                {
                    SetBubbleEvent(false);
                    activeForm.DataSources.UserDataSources.Item("Load").Value = (LoadCounter - 1).ToString();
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
                    form.Freeze(true);

                    // The bean reads the form and writes straight back to it, so values pass
                    // through its loading logic; the form is unfrozen in finally even when this
                    // throws.
                    var itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(form);

                    (itemTextGroup as UIUDOBean).LoadToForm(form);

                }
                catch (System.Exception e)
                {
                    ApplicationHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(String FormUID,
                                             ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = 0;
                int defaultWidth = 0;
                try
                {
                    defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");

                    // A zero for either dimension, or any exception while reading the XML, falls
                    // back to 330 high and 520 wide.
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);

                    }
                    else
                    {

                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }


                // Set again so the resize that follows loading is skipped.
                isFormResizedForInitialization = true;
            }
            catch
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(String FormUID,
                                               ref PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every call, so once set it blocks only the next resize
                // event, before-action or after.
                if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form);
                }
                isFormResizedForInitialization = false;
            }
            catch
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {


        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only an exact FormTypeEx match is handled.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }




    }

}
