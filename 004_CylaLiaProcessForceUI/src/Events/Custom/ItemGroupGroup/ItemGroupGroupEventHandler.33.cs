/*
 * Handles UI events for forms of type "DORBEFEN_ItemGrpGrp": HandleEvent filters on that form
 * type, and the overrides react to matrix loads, validation, form load and resizing. The
 * isFormResizedForInitialization flag is shared by the constructor, OnFormLoadAfter and
 * OnFormResizeAfter, so the resize that follows construction or load is skipped. OnFormLoadAfter
 * builds rectangleResizer, which later resizes use, so it must run before a resize that clears the
 * flag. OnValidateAfter round-trips the form through an ItemGroupGroup document for items listed
 * in ItemsToValidate.
 */
using CylaLia.Core.UI.Events;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemGrpGrp")]
    partial class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starts true so the first resize event is skipped rather than resizing with no
            // resizer yet built.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter does nothing until item IDs are added to this list.
            this.ItemsToValidate = new List<string>();         
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                //odswieza grida jeden raz z powodu cosmetic bugu
                try
                {
                    // A missing or non-numeric "Load" value throws here and is swallowed by the
                    // inner catch, so the event then proceeds normally.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // While the counter is positive this event is marked not to bubble.
                        // Example: Load "2" stops this load and the next one (2→1→0), and the
                        // third proceeds.
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }

                }
                catch { }
            }
            catch (Exception ex)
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
                // Both checks are needed: the item must have changed and must be listed for
                // validation.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops repaints during the round trip, and the finally block
                        // unfreezes the form even if loading fails.
                        form.Freeze(true);
                        // Creates an ItemGroupGroup document with an empty key, fills it from the
                        // form, then writes its contents back to the form.
                        var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown as a short error on the status bar instead of
                        // propagating.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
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
                    // Default size is read from the form's XML definition under the working
                    // directory, using the "DORBEFEN_ItemGrpGrp_" prefix.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                    // A zero height or width means the XML gave no usable size, so the 330 high by
                    // 520 wide default is used.
                    if (height == 0 || width == 0)
                        this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    // Any failure while reading the XML falls back to the same 330 by 520 size.
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
           
                // Makes the resize that follows form load skip resizing.
                this.isFormResizedForInitialization = true;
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

                // Resizes only in the after-action phase and only when the initialization skip is
                // not pending.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                // Cleared on every call, so only one resize is skipped. Example: load sets true,
                // the next resize is skipped, and every later one resizes "Rect".
                this.isFormResizedForInitialization = false;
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
                // Only events from forms of type "DORBEFEN_ItemGrpGrp" reach this handler.
                bool result = itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";

                return result;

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
