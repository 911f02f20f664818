/*
 * Handles item events for forms of type "DORBEFEN_ItemGrpGrp", which HandleEvent uses as its
 * filter. It cancels matrix loads while a "Load" counter on the form is positive, and rebuilds an
 * ItemGroupGroup document through the form when a listed item changes. It also keeps the "Rect"
 * item sized to the form. Form load builds the resizer from the form XML's default size and raises
 * a flag so the next after-resize event is skipped. ItemsToValidate starts empty in the
 * constructor, so OnValidateAfter acts only on item UIDs put into it.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        RectangleResizer rectangleResizer;
        /// <summary>
        /// While true, the next after-resize event does no resizing and clears the flag; it is set
        /// by the constructor and by every form load.
        /// </summary>
        private bool isFormResizedForInitialization;
        public ItemGroupGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try 
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds a countdown of matrix loads to cancel; with "2", two loads are
                    // stopped via SetBubbleEvent(false) and the third goes through. A missing data
                    // source or an unparseable value throws, the exception is swallowed and the
                    // load proceeds.
                    var x = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (x > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (x-1).ToString();
                    }
                }
                catch
                {
                }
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
                        // Freezing hides repaints while the document reads and rewrites the form;
                        // the finally block unfreezes it even when the round trip fails.
                        form.Freeze(true);
                        // A fresh document is filled from the current form values and written
                        // straight back, so the form shows the values as the document holds them
                        // after the edit. Any error here goes to the status bar instead of
                        // propagating.
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                        doc.LoadFromForm(form);
                        doc.LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                    // Both default dimensions come from the form's XML file under the current
                    // directory, matched by the given prefix.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    // A zero dimension or a read failure falls back to a 330 by 520 resizer.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception exc)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                isFormResizedForInitialization = true;
            }catch(Exception e)
            {
                throw;
            }
            
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events resize, and only once the post-load flag is cleared, so
                // exactly one resize event is skipped after each load.
                if (!itemEvent.BeforeAction&&!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // The flag is cleared on every call, skipped or not.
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

        /// <summary>
        /// The body is empty, so OnItemPressedAfter currently changes nothing on an item press.
        /// </summary>
        void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_ItemGrpGrp" reach this handler.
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
