/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_ItemGrpGrp, which HandleEvent uses
 * to filter incoming events. On form load it builds a RectangleResizer from the form's XML
 * definition, and later resizes rescale the "Rect" item with it. A shared flag skips the first
 * resize after construction or load. Matrix loads are blocked while a counter in the form's "Load"
 * user data source is positive. Validated items send the form's data through an ItemGroupGroup
 * document and back.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupEventHandler : ApplicationItemEvent
    {

        public ItemGroupGroupEventHandler()
        {
            // Starting true makes OnFormResizeAfter skip the first resize it sees, so that resize
            // never reaches rectangleResizer before OnFormLoadAfter has built it.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Counts down the matrix loads to block: with Load at 2, the next two calls pass
                // false to SetBubbleEvent and store 1, then 0, after which loads proceed. A
                // missing or non-numeric value falls into the empty catch, and the load is left
                // alone.
                int Load = Convert.ToInt32((form.DataSources.UserDataSources.Item("Load").Value));
                if (Load > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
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
            // Acts only for item IDs in ItemsToValidate, which the constructor leaves empty.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the form is read into a fresh document and
                    // written back. The finally block unfreezes the form even if either step
                    // throws, and the error message goes to the status bar.
                    form.Freeze(true);
                    IItemGroupGroup currentDocument = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    (currentDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (currentDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally { form.Freeze(false); }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeight = Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                var defaultWidth = Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                // A zero from either lookup falls back to the 330 by 520 default, as does any
                // exception while reading the XML.
                if (defaultHeight == 0 || defaultWidth == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);

            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again so the resize that follows this load is skipped as well.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize the Rect item. The flag is cleared on every call, so
            // each time it is set, exactly one resize is skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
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
            // Events from any other form type are not handled here.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
