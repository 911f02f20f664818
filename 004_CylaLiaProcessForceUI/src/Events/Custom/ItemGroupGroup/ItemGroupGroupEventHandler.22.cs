/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemGrpGrp". On
 * form load it builds a RectangleResizer from the default size read from the form's XML
 * definition, with 330 by 520 as the fallback. Later resize events use it to resize the "Rect"
 * item, but a shared flag skips the first resize after initialization. When an item listed in
 * ItemsToValidate changes, the form data is passed through an item-group-group document while the
 * form is frozen. Matrix loads are cancelled while the "Load" user data source holds a positive
 * counter, which drops by one on each cancelled load.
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
        public ItemGroupGroupEventHandler()
        {
            // Starts as true so the first resize event does nothing; OnFormResizeAfter clears it.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter reloads nothing until item UIDs are added to this
            // list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = null;

            try
            {
                oForm = itemEvent.CurrentForm;
                try
                {
                    // Works as a countdown: a value of "2" blocks the next two matrix loads and
                    // leaves "0". If the value is not numeric or the source is missing, the empty
                    // catch runs and the load goes ahead.
                    int currentValue = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (currentValue > 0)
                    {
                        // Stops the event from bubbling, which cancels this matrix load.
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (currentValue - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception)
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value really changed and the item is one of the listed ones.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var oform = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws during the round trip; the finally block
                        // unfreezes the form even if the load fails.
                        oform.Freeze(true);
                        // Creates a document with an empty key, fills it from the form's current
                        // values and then writes it back to the form.
                        IItemGroupGroup input = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemGroupGroup) as IItemGroupGroup;
                        (input as UIUDOBean).LoadFromForm(oform);
                        (input as UIUDOBean).LoadToForm(oform);
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown on the status bar and are not passed on to the
                        // caller.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oform.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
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
                    // Both sizes come from the same XML file under the working directory. If
                    // either one is zero, or the read throws, the 330 by 520 fallback is used.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml"
                        , "DORBEFEN_ItemGrpGrp_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml"
                        , "DORBEFEN_ItemGrpGrp_");
                    if (defaultHeight != 0 && defaultWidth != 0)
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Makes sure the resize raised while the form opens is skipped.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only in the after-phase and only when this is not the initialization
                // resize. The flag is cleared in every case so later resizes are applied.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {

                    var oForm = itemEvent.CurrentForm;
                    // Relies on rectangleResizer having been set by OnFormLoadAfter.
                    rectangleResizer.Resize(oForm, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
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
                // Routes events here only for forms of this type.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
