/*
 * Handles item events for forms of type DORBEFEN_ItemTxtGrp, chosen through HandleEvent. After the
 * form loads, it builds a RectangleResizer from the form XML's default size and resizes the form
 * on each later resize event except the first one. A counter in the form's "Load" user data source
 * makes it cancel that many matrix loads. After a listed item changes, it rebuilds the item text
 * group document from the form and writes it back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    [Log]
    class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Set so that the first resize event, which comes while the form is being set up, is
            // skipped.
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form _GForm;
            int _Load;
            // Uses the active form rather than FormUID.
            _GForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Any failure here, such as a missing "Load" source or a non-numeric value, is
                // swallowed and the matrix load goes ahead.
                _Load = System.Convert.ToInt32(_GForm.DataSources.UserDataSources.Item("Load").Value);
                // Each pending count cancels one matrix load. For example, "2" cancels two loads,
                // then the third goes through once the count reaches 0.
                if (_Load > 0)
                {
                    SetBubbleEvent(false);
                    _GForm.DataSources.UserDataSources.Item("Load").Value = (_Load - 1).ToString();
                }
            }
            catch
            { }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\" + "DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemTextGroup\\" + "DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A zero height or width counts as unreadable, so the fixed 330 x 520 size is used
                // instead.
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                this.rectangleResizer = new Helpers.RectangleResizer(330, 520);
            }

            // Set again so the resize that follows loading does not trigger RectangleResizer.
            this.isFormResizedForInitialization = true;
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only for items named in ItemsToValidate that actually changed.
            if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var _GForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from redrawing while the load round trip runs. The
                    // finally block unfreezes it even when an error occurs.
                    _GForm.Freeze(true);
                    // Loading the form into the document and then back into the form lets the
                    // document set the values that depend on the change.
                    IItemTextGroup _Document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroupBarcode) as IItemTextGroup;
                    (_Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(_GForm);
                    (_Document as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(_GForm);
                }
                catch (Exception exc)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    _GForm.Freeze(false);
                }

            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.BeforeAction == false)
            {
                if (!isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form);
                }
            }

            // Cleared on every resize event, before or after, so only the first one after
            // initialization is skipped.
            this.isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Restricts this handler to forms of type DORBEFEN_ItemTxtGrp.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
