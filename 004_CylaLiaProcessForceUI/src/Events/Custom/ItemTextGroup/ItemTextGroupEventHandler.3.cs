/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemTxtGrp". On
 * form load it builds a RectangleResizer from default dimensions read from the form XML, falling
 * back to 330 by 520, and later resize events use it, skipping the first resize after
 * initialization through a shared flag. Validating a changed item listed in ItemsToValidate loads
 * the document from the form and writes it back while the form is frozen. Matrix loads are
 * suppressed while a "Load" counter in the form's user data sources is positive.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    [Log]
    internal class ItemTextGroupEventHandler : ApplicationItemEvent
    {
        public ItemTextGroupEventHandler() : base()
        {
            // Set true so the first OnFormResizeAfter after construction does not resize.
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }
        
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // Each suppressed matrix load uses up one unit of the counter; for example, a
                // value of "2" blocks two loads and lets the third through. A missing data source
                // or a non-numeric value throws and is swallowed, so the load proceeds.
                var loadValue = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadValue > 0)
                {
                    // Setting the bubble event to false cancels this matrix load.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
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
            // Only a changed value in an item whose UID is in ItemsToValidate triggers the round
            // trip.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing during the load-from and load-to
                    // round trip. The finally block unfreezes it even if that throws, and any
                    // error is shown on the status bar.
                    form.Freeze(true);
                    var itemText = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup;
                    (itemText as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (itemText as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception e)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A zero from either reader means there is no usable default, so the fixed 330 by
                // 520 is used. The catch below applies the same fallback if reading throws.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (System.Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Re-arms the flag so the resize event that follows the load is skipped.
            isFormResizedForInitialization = true;
        }

        /// <summary>
        /// method for form resizing
        /// </summary>
        /// <param name="FormUID"></param>
        /// <param name="itemEvent"></param>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on after-actions that are not the initialization resize. The flag is
            // cleared on every call, so only one resize is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                var form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[0]);
            }
            isFormResizedForInitialization = false;
        }

        #region Methods

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        #endregion Methods

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms of the DORBEFEN_ItemTxtGrp type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
