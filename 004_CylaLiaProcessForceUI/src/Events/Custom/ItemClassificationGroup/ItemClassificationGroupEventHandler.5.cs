/*
 * Handles SAP Business One item events for the item classification group form, accepting only
 * events whose FormTypeEx matches. On form load it reads a default size from the form's XML
 * definition, falling back to 330 by 520, and stores a resizer. Later resize events apply that
 * resizer, except the first one after load or construction, which a shared flag skips. Validation
 * of listed items round-trips the form's data through a factory-built document object. Matrix
 * loads are suppressed while a "Load" counter held in a user data source is positive.
 */
using System;
using CylaLia.Core.Logging;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Constants;
using CylaLia.ProcessForce.UI.Events;
using SAPbouiCOM;
using ItemClassificationGroup = CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.ItemClassificationGroup;
using System.Windows;
using CylaLia.Core.Connection;
using System.Collections.Generic;
using CylaLia.Core.UI.Events.Constants;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
  /// <summary>
  /// Registers this handler for form type DORBEFEN_ItemClasGrp; HandleEvent filters on the same
  /// string, so both must change together.
  /// </summary>
  [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler() : base()
        {
            // Starting with the flag set makes OnFormResizeAfter skip the first resize it sees.
            isFormResizedForInitialization = true;
            // Starts empty; OnValidateAfter acts only on item UIDs present in this list.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    // The "Load" value works as a countdown: "2" blocks two matrix loads and
                    // leaves "0". If reading or converting it throws, the empty catch lets the
                    // load go ahead unchanged.
                    int load = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                       // Marks the event not to bubble, so this load is held back while the
                       // counter is positive.
                       SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
                
            }
            catch (Exception Ex)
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
            catch (Exception Ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing holds back repaints during the round trip; the finally block
                        // unfreezes even when loading fails.
                        form.Freeze(true);
                        // Created with an empty key, then filled from the form and written
                        // straight back, so any values the document object derives appear on the
                        // form.
                        IItemClassificationGroup uDOBean = UdoFactoryClass.CreateDocument("" , API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;

                        (uDOBean as API.Core.UIUDOBean).LoadFromForm(form);
                        
                        (uDOBean as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception Ex)
                    {
                        // Errors here go to the status bar instead of being rethrown, so the
                        // validate event itself still completes.
                        ConnectionHolder.Application.StatusBar.SetText(Ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception Ex)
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
                    // Width and height come from the same XML file under the working directory; a
                    // zero in either, or any exception, selects the 330 by 520 default.
                    var height = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    var width = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set so the resize that follows loading does not reapply the default size.
                isFormResizedForInitialization = true;
            }
            catch (Exception Ex)
            {
                throw;
            }
        } 

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resizes are handled. The flag is cleared on every call, so at
                // most one resize is skipped per load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;
                    // Relies on rectangleResizer having been assigned in OnFormLoadAfter.
                    rectangleResizer.Resize(oForm);
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        #region Private Methods

        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        #endregion Private Methods

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool returnValue = (itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp");
                return returnValue;
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
    }
}
