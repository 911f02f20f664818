/*
 * Handles SAP Business One item events for the "DORBEFEN_POPIF" form. A click on the close button
 * closes the form, and closing it clears static values held on PickOrderPickedItemsForm. On load,
 * the form's default size is read from its XML definition into a RectangleResizer. The
 * isFormResizedForInitialization flag makes the first resize after construction or load leave the
 * layout alone, while later resizes stretch "pitRct".
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.Core.UI.Forms.Common;
using CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PickOrderPickedItems
{
    [EnableEvent("DORBEFEN_POPIF")]
    class PickOrderPickedItemsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public PickOrderPickedItemsEventHandler():base()
        {
            isFormResizedForInitialization = true;
        }


        public override void OnClickBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // The form is closed here in the before-phase of the click on "closeBtn".
                if (itemEvent.ItemUID == "closeBtn")
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).Close();
                }
            }
            catch (Exception ex)
            {
                throw;
            }               
        }

        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                if (itemEvent.ItemUID == "pitMtx" && itemEvent.ColUID == "itmCodCol")
                {
                    var count = itemEvent.CurrentForm.DataSources.DataTables.Item("ppiData").Rows.Count;   
                }
            }
            catch (Exception ex)
            {
                throw;

            }                      
           
        }

        public override void OnFormCloseBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
               
                // Resetting the shared static fields means a later open of this form does not
                // inherit the closed form's pick order UID or line number.
                PickOrderPickedItemsForm.PickOrderFormUid = string.Empty;
                PickOrderPickedItemsForm.RequiredItemLineNo = 0;
              
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {               
                // Height and width are read from the form XML under the current working directory
                // and looked up with the "DORBEFEN_POPIF_" prefix.
                var defaultHeight = RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml",
                    "DORBEFEN_POPIF_");

                var defaultwWidth = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\PickOrderPickedItems\DORBEFEN_PickOrderPickedItemsForm.xml",
                    "DORBEFEN_POPIF_");                

                // A zero from either lookup counts as no usable size, so the fixed 275 by 740
                // default (height, then width) is used.
                if (defaultHeight == 0 || defaultwWidth == 0)
                {
                    this.rectangleResizer = new RectangleResizer(275, 740);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultwWidth);
                }
                    
            }
            catch (Exception ex)
            {
                // Any failure while reading the XML falls back to the same fixed size instead of
                // rethrowing.
                this.rectangleResizer = new RectangleResizer(275, 740);
            }

            // The next resize event is treated as part of opening the form.
            isFormResizedForInitialization = true;

        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // After a load sets the flag, the first after-resize only clears it, and the
                // second one actually calls Resize.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var pickOrderPickedItemsForm = (Form) itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(pickOrderPickedItemsForm, new string[] { "pitRct" });
                }

                // The flag is cleared on every call, including before-phase ones.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This match limits handling to the same form type named in the EnableEvent attribute.
            var handled = itemEvent.FormTypeEx == "DORBEFEN_POPIF";

            return handled;
        }
    }
}
