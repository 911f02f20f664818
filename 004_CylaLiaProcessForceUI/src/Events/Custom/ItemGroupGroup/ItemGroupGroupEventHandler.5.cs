/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemGrpGrp". On
 * form load it builds a RectangleResizer from default sizes read from the form's XML file. Later
 * resize events use that resizer on the "Rect" item. A shared flag makes the first resize after
 * construction or load do nothing. Before a matrix loads, a "Load" counter can cancel the load.
 * After a listed item changes, the form's data is loaded into an item group group document and
 * written back to the form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
		public ItemGroupGroupEventHandler() : base()
		{
			// Starts true so the first resize event is skipped; OnFormResizeAfter clears it.
			isFormResizedForInitialization = true;
			ItemsToValidate = new List<string>();
		}

		public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // "Load" counts matrix loads still to be cancelled: a value of 2 cancels the
                    // next two loads, then stays at 0. A missing or non-numeric value throws
                    // inside the inner try, and the load goes ahead.
                    int ifLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (ifLoad > 0)
                    {
                        // Setting the bubble flag to false on this before-event stops the matrix
                        // load.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (ifLoad - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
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
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the value really changed and the item's UID is in
                // ItemsToValidate, which the constructor leaves empty.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the form is read into the document and
                        // written back. The finally block always unfreezes, even when loading
                        // fails.
                        form.Freeze(true);
                        // LoadFromForm then LoadToForm sends the form's data through the document,
                        // so the form then shows the values as the document holds them.
                        var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.pfItemGroupGroup) as IItemGroupGroup;
                        (doc as UIUDOBean).LoadFromForm(form);
                        (doc as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // A failure is shown as a short error on the status bar and is not
                        // rethrown.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message,
                            BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height, width;

                try
                {
                    height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                    // A zero height or width means no usable default, so the size falls back to
                    // 330 by 520. The same fallback is used when reading the file throws.
                    if (height == 0 || width == 0)
                    {
						rectangleResizer = new RectangleResizer(330, 520);

					}
                    else
                    {
						rectangleResizer = new RectangleResizer(height, width);
					}
                }
                catch(Exception e)
                {

					rectangleResizer = new RectangleResizer(330, 520);
				}
				// Sets the flag again so the resize that follows the load is skipped.
				isFormResizedForInitialization = true;

            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events that are not the first one after
                // initialization. The flag is cleared on every call, so only one event is skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(form, new string[] { "Rect" });

                }
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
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
                // Only events from this form type are handled.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
