/*
 * Handles item events for the form type "DORBEFEN_ItemGrpGrp" in the SAP Business One UI.
 * HandleEvent limits this handler to that form. When the form loads, a RectangleResizer is built
 * from default dimensions read from the form's XML definition, and later resize events use it to
 * lay out the "Rect" item. Edits to items listed in ItemsToValidate are written back through an
 * item group group document. A "Load" counter in the form's user data can cancel matrix loads.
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
    [Log]
    internal class ItemGroupGroupEventHandler : ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starting true means the first resize after construction is skipped, because
            // OnFormResizeAfter only resizes when this flag is false and then clears it.
            isFormResizedForInitialization = true;

            /* Form Initialization */
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form f = itemEvent.CurrentForm;

            try
            {
                // Each positive value cancels one matrix load and then decrements. For example, a
                // value of 2 blocks the next two loads, and loads after that go ahead. A missing
                // data source or a non-numeric value throws, the exception is swallowed, and the
                // load proceeds.
                int Load = Convert.ToInt32(f.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    f.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // The form is read into a new document and written back so the document
                        // can refill the form after the item change. Freezing stops redraws in
                        // between, and the finally block unfreezes the form even when an error is
                        // shown on the status bar.
                        IItemGroupGroup doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                        (doc as UIUDOBean).LoadFromForm(form);
                        (doc as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exception)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exception.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");

                // If either dimension comes back as zero, the 330 by 520 default is used instead,
                // the same fallback that applies when reading the XML throws.
                if (height == 0 || width == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This skips the resize that follows form load, and clearing the flag lets later
            // resizes rescale "Rect".
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, "Rect");
            }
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
            // Events from any other form type are not routed to this handler.
            return (itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp");
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
