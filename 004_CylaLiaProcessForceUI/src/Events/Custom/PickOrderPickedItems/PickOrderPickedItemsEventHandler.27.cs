/*
 * Handles UI events for the pick order picked-items form. The close button closes the form, and
 * closing clears the static pick order form UID and required item line number held on
 * PickOrderPickedItemsForm. Loading builds a RectangleResizer from the size stored in the form's
 * XML layout. The isFormResizedForInitialization flag links load and resize: construction and load
 * set it, so the next resize event is skipped, and later resize events stretch the "pitRct" item.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    /// <summary>
    /// Registers this handler for forms of type "DORBEFEN_POPIF", the same type HandleEvent checks.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            // Starts true so a resize event arriving before OnFormLoadAfter has assigned
            // rectangleResizer is skipped rather than resized.
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                
                if (itemEvent.ItemUID == "closeBtn")
                {
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch (Exception)
            {

                // A bare throw passes the original exception and stack trace on to the caller
                // unchanged.
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var ppiData = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData");
                    var rowsCount = ppiData.Rows.Count;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Clears the static link to the parent pick order form and its required line, so
                // the next opening of this form does not reuse the previous values.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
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
                    var currentDirectory = System.Environment.CurrentDirectory;
                    // The layout path is built from the process's current working directory rather
                    // than the assembly location, so the stored size is found only when the
                    // process runs from the folder holding the UI directory.
                    var pickOrderpickedItemsPath = currentDirectory 
                        + "\\UI\\Forms\\Custom\\PickOrderPickedItems\\DORBEFEN_PickOrderPickedItemsForm.xml";
                    
                    int height = RectangleResizer.GetDefaultHeight(pickOrderpickedItemsPath, "DORBEFEN_POPIF_");
                    int width = RectangleResizer.GetDefaultWidth(pickOrderpickedItemsPath, "DORBEFEN_POPIF_");

                    // A zero height or width means no stored layout was found for the
                    // "DORBEFEN_POPIF_" prefix, so the default 275 by 740 frame is used.
                    if(height==0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(

                                          height: 275,
                                          width: 740
                                          );
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(

                                          height: height,
                                          width: width
                                          );
                    }
                    
                }
                catch (Exception)
                {

                    // Any exception while building the path or reading the stored size falls back
                    // to the fixed frame, so rectangleResizer is set whenever load completes.
                    rectangleResizer = new RectangleResizer(

                                      height: 275,
                                      width: 740
                                      );

                }
            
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
                // Resizes only on after-action events while the flag is clear. For example, after
                // load sets the flag, the first resize event skips this block and clears the flag,
                // and the next after-action event stretches "pitRct".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization) 
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form,
                        new string[]
                            {
                                "pitRct",
                            }
                        );

                }

                // Cleared on every call, including before-action events, so one resize event of
                // either kind uses up the skip set by load.
                isFormResizedForInitialization = false;

            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // An exact, case-sensitive match on the extended form type, so events from every
                // other form type are left to other handlers.
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
