/*
 * Handles SAP Business One UI item events for forms of type "DORBEFEN_POPIF": HandleEvent filters
 * events by that form type, and the overrides react to the close button, form load, resize and
 * close. On load, a RectangleResizer is built from the default height and width read from the
 * form's XML definition. The shared flag isFormResizedForInitialization makes the next resize
 * event after construction or load skip resizing and clear the flag, so only later resizes adjust
 * "pitRct". Closing the form resets static state on PickOrderPickedItemsForm.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;
    using System;

    [Log]
    [EnableEvent("DORBEFEN_POPIF")]
    internal partial class PickOrderPickedItemsEventHandler : ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler()
        {
            isFormResizedForInitialization = true;
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only clicks on closeBtn act here, closing the form found by FormUID; clicks on
                // any other item pass through unchanged.
                if (itemEvent.ItemUID == "closeBtn")
                {
                    ConnectionHolder.Application.Forms.Item(FormUID).Close();
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Limited to link presses in the itmCodCol column of the pitMtx matrix; other
                // matrices and columns are ignored.
                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var numberOfRows = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;
                    return;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Clears the static form UID and item line number shared through
                // PickOrderPickedItemsForm, so they hold no values from this form once it closes.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
                return;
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
                    // Both paths resolve against the process's current directory, so a different
                    // working directory changes which XML file is read.
                    var formDefaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", @"DORBEFEN_POPIF_");
                    var formDefaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml", @"DORBEFEN_POPIF_");
                    // A zero in either dimension discards both, e.g. height 0 and width 600 still
                    // gives RectangleResizer(275, 740).
                    this.rectangleResizer = (formDefaultHeight == 0 || formDefaultWidth==0) ? new RectangleResizer(275, 740) : new RectangleResizer(formDefaultHeight, formDefaultWidth);
                }
                catch (Exception)
                {
                    // Any failure while reading the XML falls back to the same 275 by 740
                    // defaults.
                    this.rectangleResizer = new RectangleResizer(275, 740);
                }

                // Arms the flag so the resize event that follows loading is skipped.
                isFormResizedForInitialization = true;
                return;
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
                // With the flag set, one resize only clears it; the next after-action resize with
                // the flag false calls Resize on "pitRct".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form uiParentForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(uiParentForm, new string[] { "pitRct" });
                }
                isFormResizedForInitialization = false;
                return;
            }
            catch (Exception)
            {
                throw;
            }
            
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_POPIF";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
