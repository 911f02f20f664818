/*
 * Handles SAPbouiCOM item events for the "DORBEFEN_ItemGrpGrp" form, with HandleEvent deciding
 * which events reach the handlers. A "Load" user data source acts as a countdown that cancels
 * matrix loads, and a validate on a listed item round-trips the form through an ItemGroupGroup
 * document bean. At form load a RectangleResizer is built from sizes read from the form XML. The
 * isFormResizedForInitialization flag, set by the constructor and by OnFormLoadAfter and cleared
 * by OnFormResizeAfter, makes the next resize event skip the "Rect" resize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MenuManagement;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using ApplicationForm = CylaLia.ProcessForce.UI.Events.Helpers.ApplicationForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    /// <summary>
    /// Handles item events only for forms whose FormTypeEx is "DORBEFEN_ItemGrpGrp", the same string
    /// HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    [PostSharp.Patterns.Diagnostics.Log]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starting true means the first resize event received does not call Resize.
            isFormResizedForInitialization = true;
            // OnValidateAfter only reacts to item UIDs held here; the list starts empty.
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // A non-numeric or missing "Load" value throws here, and the empty catch below
                    // lets the matrix load go ahead.
                    int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // Example: with Load "2", this load is cancelled and Load becomes "1", the
                    // next is cancelled and it becomes "0", and the third load proceeds.
                    if (load > 0)
                    {
                        base.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel runs after every item press on this form, whatever item was pressed.
                this.SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing while fields are rewritten, and the
                        // finally block unfreezes it even when loading fails.
                        form.Freeze(true);
                        // A new header document reads the current form values and writes them
                        // straight back, so the form shows the bean's view of its own data.
                        IItemGroupGroup item = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup_Header) as IItemGroupGroup;
                        ((object)item as UIUDOBean).LoadFromForm(form);
                        ((object)item as UIUDOBean).LoadToForm(form);

                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar instead of being rethrown, so the
                        // validate event still completes.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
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
                    // Height and width come from the form XML under the working directory, looked
                    // up with the "DORBEFEN_ItemGrpGrp_" prefix.
                    int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                    // A zero from either lookup, or any exception while reading, falls back to a
                    // 330 by 520 resizer.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch(Exception)
                { this.rectangleResizer = new RectangleResizer(330, 520); }
                // Set again so the resize that follows a form load does not trigger Resize.
                this.isFormResizedForInitialization = true;
                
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
                // Only the after-phase of a resize not marked as initial calls Resize on the
                // "Rect" item.
                if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "Rect");
                }

                // Cleared on every resize event, so exactly one resize is skipped after
                // construction or form load.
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
            catch (Exception)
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
                // Ordinal, case-sensitive match against the same string as the EnableEvent
                // attribute.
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
