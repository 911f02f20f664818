/*
 * Handles item events for forms whose FormTypeEx is DORBEFEN_ItemGrpGrp. It refuses matrix loads
 * while a counter in the form's "Load" user data source is positive, and round-trips validated
 * changes through an item-group-group document object. It also resizes the "Rect" item through a
 * RectangleResizer sized on form load. The isFormResizedForInitialization flag is shared by the
 * constructor, OnFormLoadAfter and OnFormResizeAfter, and makes the first resize after each of the
 * first two do nothing.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using System;
    using System.Collections.Generic;

    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starts armed so the first resize event after construction is skipped.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter acts only for item IDs that are later put into this
            // list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form frm = itemEvent.CurrentForm;
                int FreezeCount = 0;
                try
                {
                    // A missing data source or a non-numeric value throws, and the empty catch
                    // then lets the load proceed unchanged. With "2", two loads are refused ("2"
                    // to "1", then "1" to "0") and the third proceeds.
                    FreezeCount = Convert.ToInt32(frm.DataSources.UserDataSources.Item("Load").Value);
                    if (FreezeCount > 0)
                    {
                        SetBubbleEvent(false);
                        frm.DataSources.UserDataSources.Item("Load").Value = (FreezeCount - 1).ToString();
                    }
                }
                catch { }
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

        /// <summary>
        /// Errors from the reload are shown on the status bar as a short error and are not
        /// rethrown.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var Form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form from redrawing during the reload, and the
                        // finally block always unfreezes it, even when loading fails.
                        Form.Freeze(true);
                        // The document is created with an empty first argument and type TBD_OITG.
                        // It is filled from the form and then written back to it, so the form
                        // shows the values as the document holds them.
                        var doc = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TBD_OITG) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                        (doc as API.Core.UIUDOBean).LoadFromForm(Form);
                        (doc as API.Core.UIUDOBean).LoadToForm(Form);
                    }
                    catch (Exception ex)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        Form.Freeze(false);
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
                    // Both sizes are read from the form XML under the current directory, using the
                    // item prefix DORBEFEN_ItemGrpGrp_. A zero result or any exception falls back
                    // to 330 by 520.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }
                // Re-arms the flag so the resize that follows loading keeps its current layout.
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
                // Only after-action events resize, and never the first one after arming. The flag
                // is cleared below either way, so from the second resize onward "Rect" is
                // adjusted.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var Form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(Form, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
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
            catch (Exception)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            return;
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // The match is an exact, case-sensitive string comparison.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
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
