/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemClasGrp". On form load it
 * builds a resizer from default sizes read from the form's XML, or falls back to 330 by 520, and
 * later resize events lay the form out through it. A changed value in a tracked item is passed
 * through a document object, which loads from the form and writes back to it, with any error shown
 * on the status bar. A "Load" counter in a user data source can block matrix loads.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        : base()
    {
        // The first resize is skipped because this flag is set; OnFormResizeAfter clears it.
        isFormResizedForInitialization = true;
        ItemsToValidate = new List<string>();
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            var f = itemEvent.CurrentForm;

            try
            {
                // The "Load" counter blocks one matrix load per unit. For example, "2" blocks this
                // load and the next one and leaves "0", so the load after those goes ahead.
                var num = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);

                if (num > 0)
                {
                    // Turning off the bubble on a before-event is how SAP Business One cancels the
                    // action.
                    base.SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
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
        catch (Exception)
        {
            throw;
        }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
        try
        {
            // Only a changed value in an item listed in ItemsToValidate starts the round trip.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {

                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while it is read and rewritten. The
                    // finally block unfreezes it even if the round trip fails.
                    form.Freeze(true);
                    var udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception err)
                {
                    // The error is shown to the user rather than thrown, so the validate event
                    // still completes.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(err.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                int defaultHeight;
                int defaultWidth;
                // Both sizes come from the form XML under the current working directory.
                defaultHeight = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml"), "DORBEFEN_ItemClasGrp_");
                defaultWidth = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml"), "DORBEFEN_ItemClasGrp_");
                // If either size comes back as 0, both fall back to the built-in 330 by 520.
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

            // Setting the flag again means the resize that follows a load does not re-lay out the
            // new form.
            isFormResizedForInitialization = true;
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
            // Layout changes run only on the after-action of a resize.
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    var f = itemEvent.CurrentForm;
                    rectangleResizer.Resize(f, new string[0]);
                }
            }

            // The flag is cleared on every call, so only one resize event is skipped.
            isFormResizedForInitialization = false;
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
        try
        {
            // Only forms of this type are routed to this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
        catch (Exception)
        {
            throw;
        }
    }
}
}
