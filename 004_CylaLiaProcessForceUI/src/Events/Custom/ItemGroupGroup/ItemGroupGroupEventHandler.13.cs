/*
 * Handles UI events for forms of type DORBEFEN_ItemGrpGrp. A counter in the form's "Load" user
 * data source cancels that many matrix loads. A change to an item listed in ItemsToValidate sends
 * the form's values through an item group group document and back onto the form. On form load, a
 * RectangleResizer is built from the default size in the form's XML layout. Later resize events
 * use that resizer, but the resize right after construction or form load is skipped through the
 * isFormResizedForInitialization flag, which OnFormResizeAfter clears.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
            : base()
        {
            // Starts true so the first resize event after construction is skipped by
            // OnFormResizeAfter.
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // "Load" holds how many matrix loads to cancel. While it is positive, each
                    // load is stopped with SetBubbleEvent(false) and the counter drops by one. For
                    // example, 2 cancels the next two loads and lets the third through. If the
                    // data source is missing or not numeric, the inner catch swallows the error
                    // and the load goes ahead.
                    var num = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (num > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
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
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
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
        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value really changed and the item's UID was registered in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the form is reloaded. The finally block
                        // unfreezes it even if the reload throws.
                        form.Freeze(true);
                        // A new document is created with an empty key, filled from the form's
                        // current values, then written back to the form. Errors go to the status
                        // bar as a short error message and are not rethrown.
                        IItemGroupGroup document = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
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
        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                int height, width;
                try
                {
                    // Reads the default height and width for the "DORBEFEN_ItemGrpGrp_" entry from
                    // the layout XML under the working directory's UI folder.
                    height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", $"DORBEFEN_ItemGrpGrp_");
                    width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", $"DORBEFEN_ItemGrpGrp_");
                    // A zero for either size, or an exception while reading (see the catch below),
                    // falls back to a 330 by 520 resizer.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception e)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again on every form load, so the resize the form raises while opening does
                // not run the resizer.
                this.isFormResizedForInitialization = true;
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
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                // Resizes only after the action, and never on the first resize after
                // initialization. The form's items are laid out through rectangleResizer, using
                // the "Rect" item as the header.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { HEADER});
                }
                // Cleared on every resize, so only one resize after each initialization is
                // skipped.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception)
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
        private void SwitchPanel(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// UID of the form item passed to the resizer as its header rectangle.
        /// </summary>
        const string HEADER = "Rect";
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ItemGrpGrp reach this handler.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
