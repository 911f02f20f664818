/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp", which
 * is the only type HandleEvent accepts. A "Load" user data source acts as a counter that blocks
 * matrix loads. Validation of listed items round-trips the form through an item text group
 * document object. Form load builds a RectangleResizer, and resize events apply it, except the
 * first resize after construction or load, which the isFormResizedForInitialization flag skips.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextGroupEventHandler() : base()
        {
            // Starting true makes OnFormResizeAfter skip its first call.
            isFormResizedForInitialization = true;
            // The list starts empty, and OnValidateAfter only acts on item UIDs it contains.
            ItemsToValidate = new List<string>();
        }



        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Works on the active form, not the form named by FormUID.
                Form SAPForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // If the "Load" source is missing or its value is not an integer, the catch
                    // swallows the error and the load proceeds.
                    int doubleHandlingProtector = Convert.ToInt32(SAPForm.DataSources.UserDataSources.Item("Load").Value);
                    if (doubleHandlingProtector > 0)
                    {
                        // Each positive count blocks one load and decrements, so a value of 2
                        // blocks the next two matrix loads.
                        SetBubbleEvent(false);
                        SAPForm.DataSources.UserDataSources.Item("Load").Value = (doubleHandlingProtector - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            finally
            {
            }
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                SwitchPanel(ref itemEvent);
            }
            finally
            {
            }
      
        }

        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Acts only when the item's value actually changed and the item is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var SAPForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing prevents redraws during the reload, and the finally block
                        // unfreezes even if loading throws.
                        SAPForm.Freeze(true);
                        // A blank document is filled from the form and written back, so the form
                        // shows the document object's view of its own data.
                        var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ItemTextGroup) as API.Documents.ItemTextGroup.IItemTextGroup;
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(SAPForm);
                        (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(SAPForm);
                    }
                    catch (Exception ex)
                    {
                        // Failures go to the status bar as short error messages instead of
                        // propagating.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        SAPForm.Freeze(false);
                    }
                }
            }
            finally
            {
            }

        }

        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Height and width come from the form's XML definition under the current
                    // directory, matched by the item prefix.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                    // A zero in either dimension falls back to 330 by 520.
                    if (height == 0 || width == 0)
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(height, width);
                }
                catch (System.Exception)
                {
                    // Any error reading the XML also uses the 330 by 520 default.
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }
                // Re-arms the skip so the resize caused by loading does not trigger a Resize.
                isFormResizedForInitialization = true;
                
            }
            finally
            {
            }
        }

        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on the after-action and only when no initial skip is pending.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var SAPForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(SAPForm);
                }
                // Cleared on every call, so every later resize is applied.
                isFormResizedForInitialization = false;
            }
            finally
            {
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returning false leaves other form types to other handlers.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
            }
            finally
            {
            }

        }
    }
}
