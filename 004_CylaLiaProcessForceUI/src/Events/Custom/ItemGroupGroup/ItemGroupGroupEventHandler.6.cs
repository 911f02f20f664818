/*
 * Handles item events for forms of type "DORBEFEN_ItemGrpGrp" and leaves the other hooks empty. A
 * "Load" counter in the form's user data sources cancels matrix loads while it is above zero. When
 * a watched item changes, the form data is loaded into a document object created by the factory
 * and then written back to the form. On form load the default size is read from the form XML, and
 * resizing of "Rect" is skipped for the first resize event after construction or load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbobsCOM;
using SAPbouiCOM.Framework;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Logic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {


        public ItemGroupGroupEventHandler()
        {
            // Skips resizing on the first resize event after construction.
            isFormResizedForInitialization = true;
            // Starts empty, so OnValidateAfter does nothing until item UIDs are added.
            ItemsToValidate = new List<string>();

        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form oForm = itemEvent.CurrentForm;


            try
            {
                // If the stored value is "2", the next two matrix loads are cancelled as it falls
                // to "1" and then "0". A missing data source or a non-numeric value is swallowed,
                // so the load goes ahead.
                var isLoading = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (isLoading > 0)
                {
                    // Cancels this matrix load.
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (isLoading - 1).ToString();

                }
            }
            catch { }


        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezes the form so it repaints once, and the finally block unfreezes it
                    // even if loading fails.
                    oForm.Freeze(true);
                    var document = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IgeItemGroupGroup) as IItemGroupGroup;
                    (document as UIUDOBean).LoadFromForm(oForm);
                    (document as UIUDOBean).LoadToForm(oForm);


                }
                catch (Exception e)
                {

                    // Any failure while loading the document shows its message on the status bar.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var height = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                var width = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemGroupGroup\\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                // A zero height or width counts as no usable default, so the fixed 330 by 520 size
                // is used.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);

                }
                else
                    rectangleResizer = new Helpers.RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }
            // Marks the next resize event as the one to skip.
            isFormResizedForInitialization = true;


        }        

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if ( !itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                rectangleResizer.Resize(oForm, new string[] { "Rect" });               
            }
            // Cleared on every call, including before-action events, so only the first resize
            // event after load is skipped.
            isFormResizedForInitialization = false;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {


        }

        public override bool HandleEvent(ref PItemEvent itemEvent)

        {

            // Restricts this handler to forms of this type.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp");
        }


        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

        }

        
    }
}
