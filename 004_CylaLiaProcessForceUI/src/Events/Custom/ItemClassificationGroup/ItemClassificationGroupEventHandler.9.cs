/*
 * Event handler for the item classification group form, active only for the form type
 * "DORBEFEN_ItemClasGrp". It suppresses matrix loads while a counter in the form's "Load" user
 * data source is positive. When a tracked item changes, it rebuilds the form from a fresh
 * document. On form load it sets up a resizer from default sizes read from the form XML. It uses a
 * flag to skip the first resize after loading.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            this.isFormResizedForInitialization = true;
            // Starts empty, so a validate event only triggers the refresh for item IDs added to
            // this list later.
            this.ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                // The "Load" value counts matrix loads still to suppress. For example, a value of
                // 2 blocks the next two loads, going 2 to 1 to 0. A value that won't convert
                // leaves the event untouched.
                int LoadNumber = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if(LoadNumber>0)
                {
                    // Cancels the pending matrix load.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (LoadNumber - 1).ToString();
                }
            }
            catch(Exception e)
            {

            }
        }
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if( itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The form is read into a new document and then written back to it. This
                    // refreshes the form with the values the document holds after loading.
                    IItemClassificationGroup ItemClassificationGroup = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                    ((object)ItemClassificationGroup as UIUDOBean).LoadFromForm(form);
                    ((object)ItemClassificationGroup as UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Runs even after an error, so the form is never left frozen.
                    form.Freeze(false);
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                int height = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int width = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemClassificationGroup\\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");



                // A zero in either dimension means no usable default, so the fixed 330 by 520 size
                // is used instead.
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (System.Exception e)
            {

                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Marks the resize that follows loading as one to skip.
            this.isFormResizedForInitialization = true;
        }



        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            if (!itemEvent.BeforeAction)
            {

                // Only resizes once the post-load skip flag has been used up.
                if (!this.isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { });
                }
            }
            // Cleared on every call, including one with BeforeAction set, so only the next resize
            // event after load is skipped.
            this.isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }

        #region HandleEvent
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool toReturn = false;
            // Routes events to this handler only for the matching form type.
            toReturn = itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
            return toReturn;
        }
        #endregion
    }
}
