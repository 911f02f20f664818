/*
 * Handles item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp". It holds back matrix
 * loads using a counter kept in the form's "Load" user data source. When a tracked field changes,
 * it refreshes the form by passing its values through an item text group document. It also resizes
 * the form with a RectangleResizer built on form load. The resize logic needs OnFormLoadAfter to
 * run first, because that is where rectangleResizer is assigned.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {

        public ItemTextGroupEventHandler()
        {
            // Starting true means the first resize event after construction is skipped rather than
            // passed to the resizer.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();

        }


        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // The "Load" value counts loads still to hold back. For example, with 2
                    // stored, this load calls SetBubbleEvent(false) and stores 1; the next load
                    // does the same and stores 0; the third load proceeds. A missing source or a
                    // value that won't convert is swallowed by the empty catch, and the load goes
                    // ahead.
                    int refreshCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (refreshCounter > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (refreshCounter - 1).ToString();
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
                // Only a changed item whose UID is in ItemsToValidate starts the refresh. The
                // constructor leaves that list empty.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing keeps the form from repainting during the reload. The finally
                        // unfreezes it even on failure, and errors are shown in the status bar
                        // instead of being rethrown.
                        form.Freeze(true);
                        // A new, empty document reads the form's current values and writes them
                        // straight back, so anything the document derives shows up on screen.
                        var itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                        (itemTextGroup as UIUDOBean).LoadFromForm(form);
                        (itemTextGroup as UIUDOBean).LoadToForm(form);

                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);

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
                    // The default size is read from the form's XML file, found relative to the
                    // current working directory. Height and width both use the same item prefix.
                    int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(string.Format("{0}\\{1}", Environment.CurrentDirectory, string.Format("{0}.xml", @"UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm")), "DORBEFEN_ItemTxtGrp_");
                    int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(string.Format("{0}\\{1}", Environment.CurrentDirectory, string.Format("{0}.xml", @"UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm")), "DORBEFEN_ItemTxtGrp_");

                    // If either dimension comes back as 0, the resizer falls back to 330 high by
                    // 520 wide. The catch below uses the same fallback when reading fails.
                    if (height == 0 || width == 0)
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);

                }
                catch (Exception)
                {

                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }

                // Setting the flag again makes the resize that follows the load skip the resizer.
                isFormResizedForInitialization = true;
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
                // The flag is cleared on every call, so only the one resize right after
                // construction or load is skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form);
                }
                isFormResizedForInitialization = false;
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
            // Only events from the item text group form type reach this handler's overrides.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";


        }




    }
}
