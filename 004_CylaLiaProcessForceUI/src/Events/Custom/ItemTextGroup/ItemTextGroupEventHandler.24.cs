/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp", the
 * only type HandleEvent accepts. Matrix loads are cancelled while the form's "Load" user data
 * source holds a positive counter, which each cancelled load lowers by one. When a listed item's
 * value changes, the form's data is read into an item text group document object and written back
 * to the form. Form load builds a RectangleResizer from the form XML's default size, and later
 * resizes use it, apart from the first resize after construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starts true so the first resize event, which comes from opening the form, does not
            // rescale the items.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // If the data source is missing or its value is not an integer, the exception
                    // is swallowed and the load goes ahead as normal.
                    var count = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                    // Example: with "Load" at "2", the next two matrix loads are cancelled,
                    // setting it to "1" and then "0", and the third goes through.
                    if (count > 0)
                    {
                        this.SetBubbleEvent(false);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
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
                // Only changed items whose UID is in ItemsToValidate trigger the refresh; other
                // validations pass through untouched.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // The form is frozen so the reload does not redraw piece by piece, and the
                        // finally block unfreezes it even if loading fails.
                        form.Freeze(true);
                        // The document is created with an empty key, and its data comes from the
                        // form itself through LoadFromForm, before LoadToForm writes the object's
                        // state back to the same form.
                        var itemTextGroupObject = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemTextGroup) as IItemTextGroup;
                        (itemTextGroupObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (itemTextGroupObject as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Load errors are shown in the status bar instead of being thrown, so the
                        // validate event does not fail.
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
                    // Both sizes are read from the form's XML layout under the current working
                    // directory.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    // A zero height or width, or any read error in the catch below, falls back to
                    // a height of 330 and a width of 520.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception ex) { this.rectangleResizer = new RectangleResizer(330, 520); }

                // Re-armed here so the resize that follows this load is skipped like the initial
                // one.
                this.isFormResizedForInitialization = true;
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
                // The resizer is only applied on after-action events, and not while the
                // initialization flag is set.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    // The empty array is passed as the resizer's second argument.
                    this.rectangleResizer.Resize(form, new string[0]);
                }
                // Cleared on every pass, so only the single resize following initialization or
                // load is skipped.
                this.isFormResizedForInitialization = false;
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
            try
            {
                // Only events from forms of type "DORBEFEN_ItemTxtGrp" are handled here.
                return (itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

    }
}
