/*
 * Handles SAP Business One item events for the DORBEFEN_ItemGrpGrp form. A "Load" counter in a
 * user data source lets matrix loads be cancelled a set number of times. Validating a listed item
 * sends the form data through an ItemGroupGroup document object and back. Form load works out a
 * default size from the form's XML layout. The flag isFormResizedForInitialization, set by the
 * constructor and by form load, makes the next resize skip adjusting the "Rect" rectangle.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent(FormUID: "DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starting true means the first OnFormResizeAfter call does no resizing.
            isFormResizedForInitialization = true;
            // As constructed, the list is empty, so OnValidateAfter acts only on item UIDs that
            // have been added to it.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // "Load" counts the matrix loads still to cancel. With "2", the first load is
                    // cancelled and the value becomes "1", the second is cancelled and it becomes
                    // "0", and the third goes ahead. If the source is missing or not numeric, the
                    // inner catch returns and the load is not cancelled.
                    var loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCounter > 0)
                    {
                        // Clearing the bubble flag asks that this matrix load not go ahead.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                    }
                }
                catch { return; }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form repainting while it is read and rewritten, and
                        // the finally block unfreezes it even when loading fails.
                        form.Freeze(true);
                        // The document is created with an empty key, filled from the form, then
                        // written back, so the form shows what the object holds after loading.
                        var gp = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                        (gp as API.Core.UIUDOBean).LoadFromForm(form);
                        (gp as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar instead of being thrown to the
                        // caller.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Height and width come from the same layout file and prefix. If either is 0,
                    // or reading throws, the 330 by 520 default is used.
                    var height = UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    var width = UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // Makes the next OnFormResizeAfter skip resizing and only clear the flag.
                isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only in the after-action phase and not on the first resize following
                // initialization.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // The flag is cleared on every call, so all later resizes adjust "Rect".
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_ItemGrpGrp reach this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            }
            catch (Exception e)
            {
                throw;
            }
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
