/*
 * Handles SAP Business One item events for the item classification form. HandleEvent filters
 * events by form type, and each handler rebuilds an IItemClassification document from the form's
 * current values before acting on it. The group-code link opens the matching master data form.
 * Choosing from a list or validating a watched item writes the document back to the form. Load and
 * resize handlers work together: the form's default size comes from its XML layout, and a flag
 * makes the first resize after construction or load be ignored.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using CylaLia.ProcessForce.API.Tools.Globals.CylaLiaeSymbols;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal partial class ItemClassificationEventHandler : ApplicationItemEvent
    {
        public ItemClassificationEventHandler()
        {
            // Starts true so the first resize event is skipped; OnFormResizeAfter clears it.
            this.isFormResizedForInitialization = true;
            // OnValidateAfter acts only on item IDs contained in this list, so while it is empty
            // validation changes nothing.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            IItemClassification grp;
            switch (itemEvent.ItemUID)
            {
                case "grpCodLnk":
                    try
                    {
                        form = itemEvent.CurrentForm;
                        // A fresh document is filled from the form, so U_GrpCode is the value
                        // currently on screen, saved or not.
                        grp = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGE) as IItemClassification;
                        (grp as UIUDOBean).LoadFromForm(form);
                        if (!string.IsNullOrEmpty(grp.U_GrpCode))
                        {
                            // The group code is resolved to a table code, and the master data form
                            // opens only when that lookup returns a non-empty code.
                            string tableCode = GetGroupCode(grp.U_GrpCode);
                            if (!string.IsNullOrEmpty(tableCode))
                                FormOpener.OpenMasterDataForm("DORBEFEN_31", tableCode, ObjectTypes.DORBEFEN_OIGR, false);
                        }
                    }
                    catch (Exception e)
                    {
                        CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                    }
                    finally
                    {
                        // This sits in finally, so the press is cancelled whether the lookup
                        // succeeds, fails, or the group code is empty.
                        this.SetBubbleEvent(false);
                    }
                    break;

                default:
                    break;
            }
        }

        private string GetGroupCode(string grpCode)
        {
            // Keeps the shared lookup in one place for the link handler.
            return ItemDetails.GetItemClassificationGroupTableCode("", grpCode);
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {

                // "Load" holds a countdown. While it is positive, each matrix load is cancelled
                // and the count drops by one: a value of 2 blocks the next two loads, then 0 lets
                // them through. A value Convert.ToInt32 cannot parse throws here and is swallowed,
                // so the load goes ahead.
                int rowNo = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (rowNo > 0)
                {
                    this.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (rowNo - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                this.SwitchPanel(ref itemEvent);
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repaints while the document round-trips; the finally block
                    // unfreezes the form even if loading fails.
                    form.Freeze(true);
                    IItemClassification grp = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGE) as IItemClassification;
                    (grp as UIUDOBean).LoadFromForm(form);
                    (grp as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Errors appear as a short status-bar message instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                int height, width;
                try
                {
                    // Both dimensions come from the same layout file under the working directory.
                    // A zero in either one, or any exception, falls back to 330 by 520, passed as
                    // (height, width).
                    height = RectangleResizer.GetDefaultHeight(string.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml"), "DORBEFEN_ItemClass_");
                    width = RectangleResizer.GetDefaultWidth(string.Concat(Environment.CurrentDirectory, @"\UI\Forms\Custom\ItemClassification\DORBEFEN_ItemClassificationForm.xml"), "DORBEFEN_ItemClass_");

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
                // Setting the flag again makes the resize that follows the load be ignored.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events resize the "ClassRect" item. Because the flag is
                // cleared on every call, exactly one resize is skipped after each load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "ClassRect");
                }
                this.isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {

                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent IDataEvents;
            try
            {
                IDataEvents = itemEvent.CFL_Event;
                // SelectedObjects is null when the list closes without a choice, so nothing is
                // written.
                if (IDataEvents.SelectedObjects == null)
                    return;

                switch (IDataEvents.ChooseFromListUID)
                {
                    case "CFL_1":
                        var form = itemEvent.CurrentForm;
                        IItemClassification grp = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGE) as IItemClassification;
                        (grp as UIUDOBean).LoadFromForm(form);
                        // Only the first selected row (index 0) supplies the group code; any other
                        // selections are ignored.
                        grp.U_GrpCode = IDataEvents.SelectedObjects.GetValue("U_GrpCode", 0);
                        (grp as UIUDOBean).LoadToForm(form);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception e)
            {

                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // The base event dispatch routes events here only when this returns true, which is
            // only for forms of this type.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemClass";
        }
    }
}
