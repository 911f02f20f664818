/*
 * Handles item events for forms whose type is "DORBEFEN_ItemPhGrp". Matrix loads are blocked while
 * a "Load" counter in the form's user data sources is positive, and each blocked load lowers the
 * counter by one. After a listed item changes, an item phrase group document is filled from the
 * form and written back to it. Form load reads the default size from the form XML and sets
 * isFormResizedForInitialization. The resize handler checks that flag, so only later resizes go
 * through rectangleResizer.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using System;
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            // Starts true, so the first resize event after construction is skipped, just as after
            // a form load.
            isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter only reacts to item UIDs in this list.
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            var form = itemEvent.CurrentForm;

            try
            {
                // For example, "2" blocks the next two loads, leaving "1" and then "0". A missing
                // source or a non-numeric value throws, the error is swallowed and the load goes
                // ahead.
                var load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                if (load > 0)
                {
                    // Clears the bubble flag for this load only while the counter is still
                    // positive.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemChanged)
                {
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;

                        try
                        {
                            // Freezing batches the redraw of the round trip, and the finally block
                            // unfreezes even when it fails.
                            form.Freeze(true);
                            IItemPhraseGroup document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItmGroup) as IItemPhraseGroup;

                            var t = (document as UIUDOBean);
                            // Reads the form into the document and then writes the document back,
                            // so the form shows the document's values.
                            t.LoadFromForm(form);
                            t.LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            // Errors go to the status bar instead of leaving the handler.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                try
                {
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");

                    // A zero in either dimension falls back to 330 by 520, as does any exception
                    // while reading the XML.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Re-arms the flag so the next resize event is skipped.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                // Only after-action events resize, and only when the flag is not set.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form,
                        "oprRect");
                }
                // Cleared on every call, so each arming skips exactly one resize event.
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }

        }

        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            try
            {
                // Only forms of this type are handled.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
