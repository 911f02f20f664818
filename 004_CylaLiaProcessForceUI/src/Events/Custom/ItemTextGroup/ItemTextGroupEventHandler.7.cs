/*
 * Handles item events for the item text group form: it cancels matrix loads while a "Load" counter
 * in the form's user data source is positive, rebuilds the form through the item text group
 * document when a watched item changes, and rescales the form from a default size read from its
 * layout XML. OnFormLoadAfter creates rectangleResizer and sets isFormResizedForInitialization,
 * and OnFormResizeAfter reads that flag to skip the first resize event that follows and act on
 * later ones.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Dates;
using CylaLia.Core.UI.UserFields;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// Events reach this handler only when HandleEvent matches the form type "DORBEFEN_ItemTxtGrp".
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starting true makes the first resize event skip Resize; in this class
            // rectangleResizer is only assigned in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;          
                try
                {
                    // Each positive count cancels one load and decrements it: a value of "2"
                    // cancels this load and stores "1", the next load stores "0", and the third
                    // proceeds. A missing data source or non-numeric value throws, is swallowed
                    // below, and the load goes ahead.
                    var loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }

                }
                catch { }
            }
            catch(Exception ex)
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
            catch(Exception ex)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only on items whose UID is in ItemsToValidate and whose value actually
                // changed.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var oForm = itemEvent.CurrentForm;

                    try
                    {
                        // Freezing stops redraw while the form is rewritten, and the finally block
                        // unfreezes it even when loading fails.
                        oForm.Freeze(true);

                        // The form's values are read into a new document and then written back to
                        // the same form, so the form shows what the document holds.
                        var doc = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.otItemTextGroup) as IItemTextGroup;
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception ex)
                    {
                        // Failures are shown on the status bar instead of being thrown to the
                        // caller.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }

                }
            }
            catch(Exception ex)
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
                    var height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    var width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    // A zero in either dimension falls back to the fixed 330 by 520 size, and the
                    // same size is used below if reading the XML throws.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag again makes the resize event raised after loading be skipped.
                isFormResizedForInitialization = true;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form oForm = itemEvent.CurrentForm;

                    this.rectangleResizer.Resize(oForm);
                }
                // The flag is cleared after every resize event, so only one event is skipped:
                // after a load the first resize is ignored and a later user resize calls Resize.
                isFormResizedForInitialization = false;
            }
            catch(Exception ex)
            {
                throw;
            }
        }
        #region private methods
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        #endregion private methods
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
