/*
 * Handles UI events for the item classification group form, whose type is DORBEFEN_ItemClasGrp. A
 * load counter in the form's "Load" user data source suppresses matrix loads. Validated fields are
 * sent through a new classification group document and back to the form. Resizing uses a
 * RectangleResizer built when the form loads. The isFormResizedForInitialization flag makes the
 * next resize event after construction or load do nothing.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassificationGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassificationGroup
{
    [EnableEvent("DORBEFEN_ItemClasGrp")]
    internal class ItemClassificationGroupEventHandler : ApplicationItemEvent
    {
        public ItemClassificationGroupEventHandler()
        {
            // Starting with the flag set means the first resize event after construction is
            // skipped.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                // A missing data source or a non-numeric value throws, and the empty catch lets
                // the load go ahead.
                var loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    // For example, with "Load" at 2, this load is cancelled and 1 is stored, the
                    // next load is cancelled and 0 is stored, and later loads proceed.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value =
                        (loadValue - 1).ToString();
                }
            }
            catch (Exception){}
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only acts on a changed field whose UID is in ItemsToValidate.
            if (!itemEvent.ItemChanged || !ItemsToValidate.Contains(itemEvent.ItemUID))
                return;

            var form = itemEvent.CurrentForm;

            try
            {
                // Freezing the form holds off redraws while the form is read and rewritten, and
                // the finally block always unfreezes it, even on failure.
                form.Freeze(true);

                // The form's data goes through a new, empty document object: LoadFromForm reads it
                // in and LoadToForm writes it back.
                var document = UdoFactoryClass.CreateDocument(string.Empty,
                    ObjectTypes.ItemClassificationGroup) as IItemClassificationGroup;
                (document as UIUDOBean).LoadFromForm(form);
                (document as UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short,
                    BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reads the default size from the form's XML file in the working directory.
                int heightValues = RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
                    "DORBEFEN_ItemClasGrp_");

                int widthValues = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassificationGroup\DORBEFEN_ItemClassificationGroupForm.xml",
                    "DORBEFEN_ItemClasGrp_");
                // Falls back to 330 by 520 if either dimension reads as zero or the file lookup
                // throws.
                if (heightValues == 0 || widthValues == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(heightValues, widthValues);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }

            // Skips the resize event that follows a load.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only resizes on after-action events. Any resize event clears the flag, including a
            // before-action one.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form);
            }

            isFormResizedForInitialization = false;
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only the forms whose FormTypeEx matches this form type.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ItemClasGrp";

            return result;
        }
    }
}
