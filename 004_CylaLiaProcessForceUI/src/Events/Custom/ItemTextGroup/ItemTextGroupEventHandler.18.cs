/*
 * Handles SAP Business One item events for forms whose type is DORBEFEN_ItemTxtGrp, which
 * HandleEvent checks. After the form loads, OnFormLoadAfter builds a rectangle resizer from the
 * size stored in the form's XML file. The shared isFormResizedForInitialization flag makes
 * OnFormResizeAfter skip the first resize after construction or load and apply the resizer on
 * later ones. When a listed item changes, OnValidateAfter reloads the form through an
 * ItemTextGroup document. OnMatrixLoadBefore can hold back matrix loads through a "Load" counter
 * kept on the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using PostSharp.Patterns.Common;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starting as true means the first resize event after construction does not run the
            // resizer.
            this.isFormResizedForInitialization = true;
            // Only item UIDs in this list make OnValidateAfter reload the form, and the list
            // starts empty.
            this.ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form frm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {

                // "Load" works as a countdown. A value of 2 calls SetBubbleEvent(false) and stores
                // 1, the next load does the same and stores 0, and later loads are left alone. A
                // missing source or a non-numeric value throws, and the empty catch ignores it.
                if (Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value) > 0)
                {
                    base.SetBubbleEvent(false);
                    frm.DataSources.UserDataSources.Item("Load").Value = (Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value) - 1).ToString();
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
            if (itemEvent.ItemChanged)
            {
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing while the document is read from
                        // it and written back. The finally block unfreezes it even when an error
                        // is shown.
                        frm.Freeze(true);
                        // The empty key creates a blank ItemTextGroup document. Loading it from
                        // the form and then back to the form refreshes the form from the
                        // document's state.
                        var itemTextGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                        (itemTextGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(frm);
                        (itemTextGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(frm);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);
                    }

                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A height or width of zero read from the XML counts as no stored size, so the
                // fixed 330 by 520 size is used, as it is on any exception.
                if (height == 0 || width == 0)
                    this.rectangleResizer = new UI.Events.Helpers.RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new UI.Events.Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                this.rectangleResizer = new UI.Events.Helpers.RectangleResizer(330, 520);
            }
            // Setting the flag again here makes the resize that follows a load skip Resize.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action resizes are applied. The flag is cleared on every call, so only
            // the first resize after a load or construction is skipped.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                Form frm = itemEvent.CurrentForm;

                this.rectangleResizer.Resize(frm);
            }
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms whose type is DORBEFEN_ItemTxtGrp are handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
