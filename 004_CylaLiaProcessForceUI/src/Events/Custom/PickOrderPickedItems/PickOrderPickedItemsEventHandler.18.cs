/*
 * Handles UI events for forms of type DORBEFEN_POPIF. The close button closes the form, and
 * closing it clears static state on PickOrderPickedItemsForm. On load, the default size is read
 * from the form's XML definition, with 275 by 740 as the fallback, and is used to build the
 * resizer. Later resize events stretch the "pitRct" rectangle. A shared flag makes the handler
 * skip the first resize that follows construction or load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.UIControl;
using CylaLia.Core.UI.UIControl.Mtx;
using CylaLia.ProcessForce.Models;
using Form = SAPbouiCOM.Form;
using CylaLia.ProcessForce.Models.UDO;
using CylaLia.Core.UI.UIControl.SearchMatrix;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.UIControl.MultiSelectionMatrix;
using CylaLia.ProcessForce.API.Items.ItemPeriodCapacity;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.ProcessForce.API.Functions;
using CylaLia.Core.Messages;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    /// <summary>
    /// The base ApplicationItemEvent routes events to the overrides below, but only once
    /// HandleEvent accepts the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_POPIF")]
    [Log]
    internal class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // In this handler, rectangleResizer is assigned only in OnFormLoadAfter. Starting with
            // the flag set keeps OnFormResizeAfter from calling Resize before a resizer exists.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "closeBtn")
                {
                    // The form is looked up by its UID and closed through the application's form
                    // collection.
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "pitMtx" &&
                    itemEvent.ColUID == "itmCodCol")
                {
                    var ppiDataTable = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData");
                    var recordCount = ppiDataTable.Rows.Count;
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // These static fields are reset so the next opening of the form does not reuse the
                // previous pick order form UID or line number.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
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
                    // The height and width are read from the form's XML definition under the
                    // working directory, using the "DORBEFEN_POPIF_" prefix.
                    var height = RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    var width = RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", "DORBEFEN_POPIF_");
                    // If either dimension comes back as zero, there is no usable default, so the
                    // fixed 275 by 740 size is used instead.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(275, 740);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception e)
                {
                    // A failure while reading the XML falls back to the same fixed 275 by 740
                    // size, so loading the form still succeeds.
                    rectangleResizer = new RectangleResizer(275, 740);
                }
                // Setting the flag here makes the resize event raised while the form opens leave
                // the layout as the XML defined it.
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
                // The rectangle is resized only in the after-phase, and only once the initial
                // resize has been skipped.
                if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new[] { "pitRct" });
                }

                // The flag is cleared on every call, so exactly one resize is skipped after load
                // and all later ones are applied.
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_POPIF are handled here; events from other forms are
                // ignored.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
