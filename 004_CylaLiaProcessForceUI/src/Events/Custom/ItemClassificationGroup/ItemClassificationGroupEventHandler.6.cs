/*
 * Handles item events for the form type "DORBEFEN_ItemClasGrp". When the form loads, it builds a
 * resizer from the size stored in the form's XML definition. It skips the first after-resize event
 * that follows construction or load, and every later one rescales the form. A "Load" user data
 * source acts as a countdown that cancels matrix loads. When a tracked item changes, the form's
 * data is passed through a classification-group document and written back while the form is
 * frozen.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.ProcessForceForms.Events;
using CylaLia.Core.UI.Def;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.MatrixHelpers;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.Callbacks;
using CylaLia.Core.UI;
using SAPbouiCOM;
using SAPbobsCOM;
using CylaLia.Core.Application;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [Log]
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event after construction does not rescale a
        /// form that has not been measured yet.
        /// </summary>
        public ItemClassificationGroupEventHandler() : base()
        {
            base.isFormResizedForInitialization = true;
            // This list starts empty. Only item IDs added to it trigger the document round-trip in
            // OnValidateAfter.
            this.ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // The counter cancels one matrix load per event. For example, a value of "2"
                // cancels two loads, going 2 → 1 → 0, and after that loads proceed. A missing or
                // non-numeric value lands in the empty catch, so the load is not cancelled.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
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
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            this.SwitchPanel(ref itemEvent);
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The check requires both an actual change and membership in ItemsToValidate, so other
            // validations leave the form untouched.
            if(itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing the form stops it from redrawing while LoadFromForm and LoadToForm
                    // rewrite its fields. The finally block always unfreezes it, even if the
                    // round-trip throws.
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass
                    .CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.eProcessOrderClassificationGroup) as CylaLia.ProcessForce.API.Documents.ItemClassificationGroup.IItemClassificationGroup;
                    ((doc as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                    ((doc as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                }
                catch(Exception ex)
                {
                    // Failures are shown on the status bar as a short error message instead of
                    // being rethrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml", "DORBEFEN_ItemClasGrp_");
                // A zero height or width means no usable size was read from the XML, so the fixed
                // 330 by 520 default is used, matching the catch below.
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }

            // Setting the flag again makes the resize event that follows loading skip rescaling.
            base.isFormResizedForInitialization = true;
        }
        
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Rescaling happens only on the after-action event and only once the initialization
            // skip has been used up.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(form);
            }
            // The flag is cleared on every call, so only the first resize after construction or
            // load is skipped.
            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            
        }

        /// <summary>
        /// Returns true only when the form's type matches this handler's form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";
        }
    }
}
