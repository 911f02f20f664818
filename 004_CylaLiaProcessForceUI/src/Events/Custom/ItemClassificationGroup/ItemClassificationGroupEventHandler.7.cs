/*
 * Handles item events for the item classification group form: it throttles matrix loads with a
 * counter kept on the form, refreshes the form through the item classification group document when
 * tracked fields change, and resizes the form from default dimensions read from its layout XML.
 * The loaded size goes into a shared resizer, and a flag set on construction and load makes the
 * first resize after either one do nothing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// Only events whose form type is DORBEFEN_ItemClasGrp reach this handler; HandleEvent checks the
    /// same string.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            // Starts true so the first resize event after construction skips the resize.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // If the "Load" source is missing or not numeric, the empty catch below
                    // ignores the error and the event goes through.
                    int counter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (counter > 0)
                    {
                        // Cancels the matrix load while the counter is positive. For example, a
                        // value of "2" blocks two loads and lets the third one through.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (--counter).ToString();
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
                // Acts only when the value really changed and the item UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form uiForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing while its values are rewritten; the
                        // finally block always unfreezes it, even after a failure.
                        uiForm.Freeze(true);

                        // Creates the document with an empty key, so its data comes only from the
                        // form.
                        IItemClassificationGroup itemClassificationGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(
                            string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ptItemClassificationGroup) as IItemClassificationGroup;

                        (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(uiForm);
                        (itemClassificationGroup as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(uiForm);

                    }
                    catch (Exception x)
                    {
                        // Shows failures briefly as an error in the status bar and does not
                        // rethrow them, so the event still completes.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(x.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        uiForm.Freeze(false);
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
                    // Height and width come from the same layout XML under the working directory,
                    // matched by the given item prefix.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\" + "DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\" + "DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");

                    // A zero in either dimension means the value could not be read, so the handler
                    // uses the default of 330 high by 520 wide. A failed read below falls back to
                    // the same default.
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

                // Makes the resize event that follows loading skip the resize.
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
                // Resizes only after the action, and only once the skip flag is cleared. The empty
                // array passes no item UIDs to the resizer.
                if (itemEvent.BeforeAction == false && isFormResizedForInitialization == false)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] {});
                }
                // Cleared on every call, so only the first resize after a load is skipped.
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
            try
            {
                // Returns true only for this form type, which matches the EnableEvent attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
