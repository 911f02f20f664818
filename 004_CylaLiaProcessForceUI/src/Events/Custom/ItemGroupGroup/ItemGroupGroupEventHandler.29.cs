/*
 * Handles the UI events of forms whose type is "DORBEFEN_ItemGrpGrp". Matrix loads are held back
 * while the form's "Load" counter is positive. A changed item listed in ItemsToValidate makes the
 * form's values go through an ItemGroupGroup document object and back onto the form. Form load
 * builds rectangleResizer from the form XML's default size, and later resize events use it to
 * resize the "Rect" item, so form load must run before any resize that reaches that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so that the first resize event is skipped, and the list starts
        /// empty.
        /// </summary>
        public ItemGroupGroupEventHandler()
            : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // A missing or non-numeric "Load" value throws here, and the empty catch lets
                    // the matrix load go on. For example, "2" suppresses this load and stores "1",
                    // the next load stores "0", and the third load proceeds.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // Marks this matrix load as not to bubble, and the counter is then
                        // decremented.
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();

                    }
                }
                catch { }

            }
            catch (System.Exception)
            {

                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

                SwitchPanel(ref itemEvent);
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    // Only changed items whose UID is in ItemsToValidate start the round trip.
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        var form = itemEvent.CurrentForm;
                        try
                        {
                            // Freezing hides the intermediate redraws, and the finally block
                            // unfreezes the form even if loading fails.
                            form.Freeze(true);
                            // A blank document is read from the form and then written back to it,
                            // so the form ends up showing the object's state.
                            API.Documents.ItemGroupGroup.IItemGroupGroup obj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                            (obj as API.Core.UIUDOBean).LoadFromForm(form);
                            (obj as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (System.Exception ex)
                        {
                            // Failures are shown as a short status-bar error and are not rethrown.
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                        }
                        finally { form.Freeze(false); }
                    }
                }


            }
            catch (System.Exception)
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
                    // Both dimensions come from the same form XML under the current directory,
                    // matched by the item prefix.
                    int height = UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int width = UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    // If either dimension reads as zero, the code falls back to 330 high by 520
                    // wide, with height passed first as in the else branch.
                    if (height == 0 || width == 0)
                    {
                        this.rectangleResizer = new UI.Events.Helpers.RectangleResizer(330, 520);
                    }
                    else
                    {
                        this.rectangleResizer = new UI.Events.Helpers.RectangleResizer(height, width);

                    }

                }
                catch (Exception)
                {
                    // A failure while reading the XML falls back to the same 330 by 520 size.
                    this.rectangleResizer = new UI.Events.Helpers.RectangleResizer(330, 520);

                }
                // Setting this again makes the resize that follows form load skip the "Rect"
                // resize.
                isFormResizedForInitialization = true;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // After-action resizes reach Resize only when the flag is clear. Because the flag
                // is cleared on every call, only the first resize after initialization is skipped.
                if (!itemEvent.BeforeAction && (!isFormResizedForInitialization))
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
            }
            catch (System.Exception ex)
            {
                throw ex;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events whose FormTypeEx equals the form type exactly are routed to this
                // handler.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";


            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {

            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
