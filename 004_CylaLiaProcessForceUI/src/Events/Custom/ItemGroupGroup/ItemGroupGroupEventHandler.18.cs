/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_ItemGrpGrp". A counter in
 * the form's "Load" user data source can hold back matrix loads. Validating a tracked item
 * round-trips the form's values through an item group group document. Loading the form sizes a
 * RectangleResizer from the form's XML definition. Resizing then rescales the "Rect" item. The
 * isFormResizedForInitialization flag is shared between load and resize, so the first resize after
 * construction or load is skipped.
 */
using CylaLia.Core.Attributes.Logging;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ItemEvent;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using Core = CylaLia.Core;

    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting with the flag set means the first resize event is not treated as a user resize.
        /// </summary>
        public ItemGroupGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form Form = itemEvent.CurrentForm;
            try
            {
                // The "Load" value acts as a countdown of loads to suppress. With "2", this load
                // is stopped and "1" is stored, the next is stopped and "0" is stored, and the
                // third proceeds. A non-numeric value or a missing data source throws, and the
                // empty catch lets the load continue.
                int r = Convert.ToInt32(Form.DataSources.UserDataSources.Item("Load").Value);
                if (r > 0)
                {
                    this.SetBubbleEvent(false);
                    Form.DataSources.UserDataSources.Item("Load").Value = (r - 1).ToString();
                }
            }
            catch
            { }
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception) { throw; }
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value actually changed and the item is listed in
                // ItemsToValidate, so unchanged or untracked fields are left alone.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the form is read and rewritten. The finally
                        // block unfreezes it even if loading fails, and failures are shown on the
                        // status bar instead of being rethrown.
                        form.Freeze(true);
                        // An empty document is created, filled from the form and written back to
                        // the form.
                        var cm = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                        (cm as UIUDOBean).LoadFromForm(form);
                        (cm as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception) { throw; }
        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height;
                int width;

                try
                {
                    // Default sizes come from the form XML under the current working directory,
                    // read for items with this prefix. A zero height or width, or any exception
                    // while reading, falls back to 330 by 520.
                    height = RectangleResizer.GetDefaultHeight($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    width = RectangleResizer.GetDefaultWidth($"{Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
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
                // Set again here so the resize event that follows the form load does not rescale
                // the rectangle.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception) { throw; }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Rescales only on after-action events that are not the first resize after
                // construction or load. The flag is cleared on every call, so later resizes do
                // rescale.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form Form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(Form, new[] { "Rect" });
                }
                this.isFormResizedForInitialization = false;
            }
            catch (Exception) { throw; }
        }

        [Log]
        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to the one form type, matched by its exact FormTypeEx string.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        [Log]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception) { throw; }
        }
    }
}
