/*
 * Handles UI events for the item classification form: it opens the linked group's master data form
 * from the group-code link button, writes a group code chosen from a list back into the form, and
 * refreshes the form after a tracked item changes. Several handlers share one pattern: they create
 * an IItemClassification document through the UDO factory, fill it from the form, optionally
 * change it, and load it back into the form. A Load counter in a user data source lets matrix
 * loads be skipped a set number of times. A resizer sized at form load is applied on later
 * resizes.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.UI.Events.Helpers;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starting with the flag set means the first resize after construction is not applied.
        /// </summary>
        public ItemClassificationEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "grpCodLnk")
            {
                try
                {
                    var form = itemEvent.CurrentForm;

                    // The document is created with an empty key and filled from the form, so
                    // U_GrpCode holds what is currently on screen, even if it is unsaved.
                    var bean = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.cddItemClassification) as IItemClassification;
                    ((UIUDOBean)bean).LoadFromForm(form);

                    if (string.IsNullOrEmpty(bean.U_GrpCode))
                        return;

                    // Translates the group code into the table code of the group record; an empty
                    // result leaves nothing to open, so the handler returns.
                    string tableCode = GetGroupCode(bean.U_GrpCode);
                    if (string.IsNullOrEmpty((tableCode)))
                        return;
                    else
                        API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_31", tableCode, ObjectTypes.cddGroup, false);
                }
                catch (Exception e)
                {
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Runs on every press of grpCodLnk, including early returns and errors, so the
                    // button's default handling is always cancelled.
                    this.SetBubbleEvent(false);
                }
            }
        }

        private string GetGroupCode(string grpCode)
        {
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The Load value acts as a countdown. For example, "2" cancels this load and
                // stores "1"; the next load cancels and stores "0"; the third load proceeds. A
                // missing data source or a non-numeric value throws, the exception is swallowed,
                // and the load goes ahead.
                var parameterLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (parameterLoad > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (parameterLoad - 1).ToString();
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
            // Acts only when the item's value actually changed and its UID is listed in
            // ItemsToValidate.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var sapForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing keeps the form from redrawing during the round trip; the finally
                    // block unfreezes it even if loading fails.
                    sapForm.Freeze(true);
                    var bean = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.cddItemClassification) as IItemClassification;
                    ((UIUDOBean)bean).LoadFromForm(sapForm);
                    ((UIUDOBean)bean).LoadToForm(sapForm);
                }
                catch (Exception ex1)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex1.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    sapForm.Freeze(false);
                }

            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes come from the form's XML definition, keyed by the item prefix. If
                // either is zero, or the read throws, the resizer falls back to 330 by 520.
                var height = RectangleResizer.GetDefaultHeight(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                var width = RectangleResizer.GetDefaultWidth(
                    Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml", "DORBEFEN_ItemClass_");
                if (height == 0 || width == 0)
                    rectangleResizer = new RectangleResizer(330, 520);
                else
                    rectangleResizer = new RectangleResizer(height, width);
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            // Set again here so that the resize which follows this load is not applied.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only on the after-action, and only when the flag is clear. Because the flag
            // is cleared on every call, only the first resize after construction or load is
            // skipped.
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {                   
                var form = itemEvent.CurrentForm;                   
                //Resize items on form
                rectangleResizer.Resize(form, new string[] {"ClassRect"});
            }

            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.ChooseFromListEvent cflEvent = (SAPbouiCOM.ChooseFromListEvent)itemEvent.CFL_Event;
            // A null selection, such as a cancelled list, leaves the form unchanged.
            if (cflEvent.SelectedObjects == null)
                return;
            if (cflEvent.ChooseFromListUID == "CFL_1")
            {
                SAPbouiCOM.Form uiForm =  itemEvent.CurrentForm;
                IItemClassification bean = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.cddItemClassification) as IItemClassification;
                ((UIUDOBean)bean).LoadFromForm(uiForm);
                // Only the first selected row (index 0) is used; any further selections are
                // ignored.
                bean.U_GrpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                ((UIUDOBean)bean).LoadToForm(uiForm);
            }
        }

        #region private

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
            

        }

        #endregion
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms of type DORBEFEN_ItemClass.
            var result = itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
            // The match is an exact, case-sensitive string comparison.
            return result;
        }
    }
}
