/*
 * Handles SAP Business One UI item events for forms whose FormTypeEx is "DORBEFEN_OIGroup", the
 * only forms HandleEvent accepts. Pressing the "grpCodLnk" link opens the form behind menu
 * "DORBEFEN_38" and searches it for the group code read from this form. Choosing from list "CFL_1"
 * writes the chosen code into the form through an IItemGroup bean. Form load builds a
 * RectangleResizer that later resize events apply, and the isFormResizedForInitialization flag
 * makes the first resize after construction or load skip resizing. Matrix loads are cancelled
 * while the "Load" user data source counter is positive.
 */
using CylaLia.ProcessForce.API.Core;
using System;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Columns.ItemGroup;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    [ExtremelyVerbose]
    internal class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event after creation does not rescale the
        /// layout. ItemsToValidate starts empty, so OnValidateAfter does nothing until codes are
        /// added to it.
        /// </summary>
        public ItemGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the link item is handled here; presses on any other item bubble on as
                // normal.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    // The bean is filled from the form so that U_GGrpCode holds the group code
                    // currently shown on this form.
                    IItemGroup subject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    (subject as UIUDOBean).LoadFromForm(currentForm);
                    string opCode = subject.U_GGrpCode;
                    // Activating the menu opens the target form, and the next line assumes it has
                    // become the active form.
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    Form customForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode is set before the code is written, so clicking item "1" runs a
                    // search instead of an add or update.
                    customForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    (customForm.Items.Item("oprCodBox").Specific as EditText).Value = opCode;
                    customForm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    // Cancelling the bubble stops the application's own handling of the link
                    // press.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // "Load" works as a countdown: while it is positive, each matrix load is
                    // cancelled and the counter drops by one. For example, a value of 2 cancels
                    // the next two loads and leaves 0. A missing data source or a non-numeric
                    // value throws, is swallowed, and the load proceeds.
                    int intValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (intValue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (intValue - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only items that actually changed and are listed in ItemsToValidate get a round
                // trip through the bean.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form currentForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing avoids repaints while the bean writes back. Errors go to the
                        // status bar instead of propagating, and the finally block always
                        // unfreezes.
                        currentForm.Freeze(true);
                        IItemGroup subject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        (subject as UIUDOBean).LoadFromForm(currentForm);
                        (subject as UIUDOBean).LoadToForm(currentForm);
                    }
                    catch (Exception exp)
                    {
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(exp.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }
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
                try
                {
                    string resizeFilePath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Default sizes come from the layout XML under the working directory, using
                    // the form prefix. Note that the constructor takes height before width.
                    int defaultH = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + resizeFilePath, "DORBEFEN_OIGroup_");
                    int defaultW = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + resizeFilePath, "DORBEFEN_OIGroup_");
                    // A zero in either dimension, or any exception while reading, falls back to
                    // 330 by 520.
                    if (defaultH == 0 || defaultW == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else rectangleResizer = new RectangleResizer(defaultH, defaultW);
                }
                catch (Exception e)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-armed so the resize event that follows loading is skipped.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action events resize, and only when this is not the first resize
                // since construction or load. The items are scaled through the "Rect" item.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // Cleared on every call, so at most one resize is skipped per arming.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the list without choosing.
                if (oCFLEvent.SelectedObjects == null)
                    return;
                string CFLUID = oCFLEvent.ChooseFromListUID;

                if (CFLUID == "CFL_1")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only the first selected row (index 0) is used, even when several rows
                        // are chosen.
                        string code = oCFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string name = oCFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup subject = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        (subject as UIUDOBean).LoadFromForm(form);
                        // The code is assigned after loading the form's values, so the other
                        // fields are written back unchanged.
                        subject.U_GGrpCode = code;
                        (subject as UIUDOBean).LoadToForm(form);
                        FormTools.SetUDSValue(form, "GroupName", name);
                        // Add mode is kept so a new record still gets added; otherwise the form is
                        // switched to update mode so the change is saved when the user confirms.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "DORBEFEN_OIGroup"; ;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
