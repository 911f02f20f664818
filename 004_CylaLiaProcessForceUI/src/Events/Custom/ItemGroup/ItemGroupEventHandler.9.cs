/*
 * Handles SAP Business One UI item events for the form type "DORBEFEN_OIGroup". Most handlers load
 * an IItemGroup bean from the open form, may change it, and write it back. Pressing "grpCodLnk"
 * instead opens another form in find mode and searches it for the bean's U_GGrpCode. Form load
 * chooses the resizer's dimensions, and a shared flag makes the first resize after initialization
 * skip resizing "Rect".
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts set so the first resize event after construction does not resize.
        /// </summary>
        public ItemGroupEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;

                    // The bean is filled from the current form, so the group code is what the user
                    // sees, including unsaved edits.
                    IItemGroup group = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                    ((UIUDOBean)group).LoadFromForm(oForm);
                    string itemGroup = group.U_GGrpCode;

                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    // This takes the form opened by activating the menu to be the active form at
                    // this point.
                    SAPbouiCOM.Form oOperationForm = ConnectionHolder.Application.Forms.ActiveForm;

                    // Find mode is set before the code is written, so the value in "oprCodBox"
                    // acts as a search criterion.
                    oOperationForm.Mode = BoFormMode.fm_FIND_MODE;
                    ((EditText)(oOperationForm.Items.Item("oprCodBox"))
                        .Specific)
                        .Value = itemGroup;

                    // Clicking item "1" in find mode runs the search for the entered code.
                    oOperationForm.Items.Item("1").Click();
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                // If the "Load" data source is missing or not an integer, the exception is
                // swallowed and the load goes ahead.
                try
                {
                    // "Load" counts down the matrix loads to cancel; for example "2" cancels the
                    // next two loads, leaving "1" then "0", and the third proceeds.
                    int loadCount = System.Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadCount - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (System.Exception exception)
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
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed fields listed in ItemsToValidate trigger the round trip.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        // The form stays frozen while the bean rewrites it, and the finally block
                        // unfreezes it even when loading fails.
                        oForm.Freeze(true);
                        IItemGroup group = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        ((UIUDOBean)group).LoadFromForm(oForm);

                        ((UIUDOBean)group).LoadToForm(oForm);
                    }
                    catch (System.Exception e)
                    {
                        // Errors are shown on the status bar instead of being rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (System.Exception exception)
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
                    string dirFolder = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Both defaults are read from the form's XML file under the current directory.
                    int defaultHeightInXML = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + dirFolder, "DORBEFEN_OIGroup_");
                    int defaultWidthInXML = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + dirFolder, "DORBEFEN_OIGroup_");
                    // A zero in either dimension falls back to 330 and 520, passed in the same
                    // height-then-width order.
                    if (defaultHeightInXML == 0 || defaultWidthInXML == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeightInXML, defaultWidthInXML);
                    }
                }
                catch (System.Exception)
                {
                    // Any failure reading the XML uses the same fixed size.
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Marks the next resize event as part of initialization, so OnFormResizeAfter
                // skips it.
                isFormResizedForInitialization = true;
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every call, so only the first resize reaching this
                // handler after construction or form load is skipped.
                if ((!itemEvent.BeforeAction) && (!isFormResizedForInitialization))
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                IChooseFromListEvent cflEvent = (IChooseFromListEvent)itemEvent.CFL_Event;
                // No selection means nothing is changed.
                if (cflEvent.SelectedObjects == null)
                    return;
                if (cflEvent.ChooseFromListUID == "CFL_1")
                {
                    SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        // Only row 0 of the selection is used.
                        string groupCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string groupName = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup group = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroup) as IItemGroup;
                        ((UIUDOBean)group).LoadFromForm(oForm);
                        // The code goes through the bean; the name goes to the "GroupName" user
                        // data source.
                        group.U_GGrpCode = groupCode;
                        ((UIUDOBean)group).LoadToForm(oForm);
                        FormTools.SetUDSValue(oForm, "GroupName", groupName);
                        // A form in add mode stays in add mode; otherwise it moves to update mode
                        // so the change can be saved.
                        if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                            oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Matches the same form type as the EnableEvent attribute.
                bool result = itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
                return result;
            }
            catch (System.Exception exception)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

    }
}
