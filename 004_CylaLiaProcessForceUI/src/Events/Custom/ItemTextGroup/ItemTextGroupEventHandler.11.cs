/*
 * Handles SAP Business One item events for forms of type DORBEFEN_ItemTxtGrp. It can cancel matrix
 * loads, driven by a counter held in the form's "Load" user data source. When a tracked item
 * changes, it reloads the item text group document from the form. Two fields are shared between
 * events: rectangleResizer, built when the form loads, and isFormResizedForInitialization, which
 * makes the first resize after construction or load skip resizing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using Environment = System.Environment;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so the first resize event after construction does not resize the form.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter only acts for item IDs that are in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            //block event counter
            Form form;
            try
            {
                // Reads the active form rather than looking up FormUID, so the counter belongs to
                // whichever form has focus.
                form = ConnectionHolder.Application.Forms.ActiveForm;
                int num;
                try
                {
                    // "Load" counts how many matrix loads to cancel: with a value of 2, this load
                    // is cancelled and 1 is stored, the next is cancelled and 0 is stored, and
                    // later loads pass. A missing or non-numeric value is swallowed by the empty
                    // catch, and the load proceeds.
                    num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (num > 0)
                    {
                        // Setting bubble to false cancels this load in SAP.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (--num).ToString();
                    }
                }
                catch { }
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Skips events where the value did not change or the item is not tracked.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {

                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezes the form during the round trip; the finally block unfreezes it
                        // even if loading fails.
                        form.Freeze(true);

                        // Creates an item text group document with an empty key, fills it from the
                        // form, then writes its state back to the form.
                        IItemTextGroup document = UdoFactoryClass.CreateDocument("", ObjectTypes.ptmItemTextGroup) as IItemTextGroup;

                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Load errors go to the status bar and are not rethrown, so the validate
                        // event still completes.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short,
                            BoStatusBarMessageType.smt_Error);
                    }

                    finally
                    {
                        form.Freeze(false);
                    }
                }



            }


            catch (Exception)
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
                    // Reads the default size from the form XML under the current directory. If
                    // either value is 0 or reading throws, the resizer falls back to 330 by 520.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml",
                        "DORBEFEN_ItemTxtGrp_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml",
                        "DORBEFEN_ItemTxtGrp_");

                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        this.rectangleResizer =
                            new RectangleResizer(330, 520);
                    }
                    else
                    {
                        this.rectangleResizer =
                            new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception)
                {
                    this.rectangleResizer =
                        new RectangleResizer(330, 520);
                }
                // Makes the next resize call skip resizing.
                this.isFormResizedForInitialization = true;
            }

            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events, and only once the initial skip has been
                // used.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;


                    this.rectangleResizer.Resize(form);
                }

                // Cleared on every call, so only the first call after a load or construction is
                // skipped.
                this.isFormResizedForInitialization = false;
            }

            catch (Exception)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
        
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_ItemTxtGrp are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
