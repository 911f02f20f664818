/*
 * Handles SAP Business One item events for one custom form type. HandleEvent filters events to
 * that form, and the overrides react to matrix load, validation, form load and resize. When a
 * listed item changes, a document from the factory reads the form and writes itself back to it.
 * Form load builds a resizer that later resize events use. A shared flag makes the handler skip
 * the first resize after construction or load.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using UIUDO = CylaLia.ProcessForce.API.Core.UIUDOBean;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    /// <summary>
    /// The attribute carries the same form-type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            // Starting true means the first resize is skipped, so the resize handler cannot reach
            // rectangleResizer before OnFormLoadAfter has assigned it.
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
                    // The "Load" user data source works as a countdown. For example, "2" cancels
                    // this load and stores "1", the next load stores "0", and the third load goes
                    // ahead. A non-numeric value throws, the empty catch absorbs it, and the load
                    // proceeds.
                    int loadNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadNumber > 0)
                    {
                        // Setting the bubble flag to false keeps this matrix load from continuing.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadNumber - 1).ToString();
                    }
                }
                catch
                {
                    //ignore in case of an exception
                }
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
                // Only items whose UID appears in ItemsToValidate are reloaded. The constructor
                // starts that list empty, so an empty list means nothing is reloaded.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The "as" cast yields null if the factory returns another type, and the
                        // next calls would then throw into the catch below.
                        IItemClassificationGroup spaceTypeLink = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ptItemClassificationGroups) as IItemClassificationGroup;
                        (spaceTypeLink as UIUDO).LoadFromForm(form);
                        (spaceTypeLink as UIUDO).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors during the reload go to the status bar instead of propagating out
                        // of the event.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Unfreezing in finally means the form is released even when loading
                        // fails.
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
                    // Height and width come from the form definition XML that matches the given
                    // prefix. A zero for either value, or any exception such as a missing file,
                    // falls back to a 330 by 520 resizer.
                    var height = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    var width = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arming the flag makes the resize that follows the load a no-op.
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
                // Resizing happens only in the after phase while the flag is clear. The flag is
                // cleared on every call, so only one resize is skipped.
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
            try
            {
                /*  Check if the event concerns the form
                    you want to handle                                              */

                return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
