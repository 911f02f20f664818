/*
 * Handles item events for the form of type "DORBEFEN_ItemGrpGrp", which HandleEvent uses as its
 * filter. A "Load" counter held in the form's user data sources suppresses matrix loads while it
 * is positive. Validation of listed items rebuilds the document from the form. OnFormLoadAfter
 * creates the resizer and sets a flag so that OnFormResizeAfter skips the next resize and then
 * clears the flag; later resizes fit the "Rect" item to the form.
 */
using System;
using System.Collections.Generic;

using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

using Enums = CylaLia.ProcessForce.API.Core;
using CoreUDO = CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler() : base()
        {
            // Starting true makes the first resize event skip Resize, so Resize is not called
            // before OnFormLoadAfter has created the resizer.
            isFormResizedForInitialization = true;

            // Only items in this list trigger a reload on validation, and it starts empty.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;

            try
            {
                // The counter says how many matrix loads to cancel. For example, "2" cancels the
                // next two loads and leaves "0". A missing data source or a non-numeric value is
                // caught below, and the load goes ahead.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    // Cancels this matrix load before the counter is decremented.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {}
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            finally
            {
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed values of listed items are handled.
                if ((itemEvent.ItemChanged) && (ItemsToValidate.Contains(itemEvent.ItemUID)))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing stops repainting during the reload, and the finally block
                        // unfreezes the form even if loading fails.
                        form.Freeze(true);

                        // Creates a fresh document, copies the form's values into it, then writes
                        // it back to the form.
                        CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup oDoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as CylaLia.ProcessForce.API.Documents.ItemGroupGroup.IItemGroupGroup;

                        (oDoc as UIUDOBean).LoadFromForm(form);
                        (oDoc as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Errors go to the status bar instead of leaving the handler.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            finally
            {
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Reads the default size from the form's XML definition under the working
                    // directory. A zero in either size, or any exception, falls back to 330 by
                    // 520.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                    if (height == 0 || width == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // Marks the resize that follows loading so that it is skipped.
                isFormResizedForInitialization = true;
            }
            finally
            {
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resizes that are not flagged are applied, and the flag is
                // cleared on every call, so only one resize is skipped.
                if ((!itemEvent.BeforeAction) && (!isFormResizedForInitialization))
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
            }
            finally
            {
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            finally
            {
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Exact, case-sensitive match on the form type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            finally
            {
            }
        }
    }
}
