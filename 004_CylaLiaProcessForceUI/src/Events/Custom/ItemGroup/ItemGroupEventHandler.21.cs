/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_OIGroup", as
 * HandleEvent filters them. Form values pass through an IItemGroup document from the UDO factory:
 * the bean is filled from the form, optionally changed, then written back. The group code link
 * opens another form through menu "DORBEFEN_38" and searches it by that code. A "Load" user data
 * source counts matrix loads to suppress, and isFormResizedForInitialization makes the first
 * resize after a load skip resizing the "Rect" item.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {

        #region Constructors
        /// <summary>
        /// The flag starts true so the first resize event is skipped, and ItemsToValidate starts
        /// empty, so OnValidateAfter does nothing until item IDs are added to it.
        /// </summary>
        public ItemGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        #endregion
        #region Event Handlers
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var formUid = itemEvent.CurrentForm;
                    var ig = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (ig as UIUDOBean).LoadFromForm(formUid);
                    // The code is read from the bean after LoadFromForm, so it reflects the
                    // current form values, including unsaved ones.
                    string groupCode = ig.U_GGrpCode;
                    var oprMenu = CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38");
                    // Activating the menu opens the target form, which is then read as the active
                    // form on the next line, so these two steps must stay in this order.
                    oprMenu.Activate();
                    var opr = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode is set before the code is entered and item "1" is clicked, so the
                    // click runs a search by that code.
                    opr.Mode = BoFormMode.fm_FIND_MODE;
                    (opr.Items.Item("oprCodBox").Specific as EditText).Value = groupCode;
                    opr.Items.Item("1").Click(BoCellClickType.ct_Regular);
                    // Cancels the default handling of the link press, since the target form has
                    // already been opened and searched.
                    SetBubbleEvent(false);
                }

            }
            catch
            {
                throw;
            }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form;
            try
            {
                form = itemEvent.CurrentForm;
                
                try
                {
                    // "Load" holds a count of loads to suppress. For example, "2" cancels this
                    // load and stores "1", and the next load stores "0" and then lets loads
                    // through. A missing data source or an unparsable value is swallowed here, so
                    // the load proceeds.
                    int loadCount = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);

                    if(loadCount > 0)
                    {
                        SetBubbleEvent(false);
                        var load = form.DataSources.UserDataSources.Item("Load");

                        load.Value = (loadCount - 1).ToString();
                    }
                }
                catch { }

            }
            catch 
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
            catch { throw; }
            finally
            {
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in ItemsToValidate trigger the round trip below.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);

                        // The form-to-bean-to-form round trip writes the bean's values back, so
                        // the form shows what the bean holds after loading.
                        var ig = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                        (ig as UIUDOBean).LoadFromForm(form);
                        (ig as UIUDOBean).LoadToForm(form);
                        

                    }
                    catch (Exception ex)
                    {
                        // Errors go to the status bar instead of propagating, and the finally
                        // block still unfreezes the form.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);

                    }

                }
            }
            catch { throw; }
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default size is read from the form XML under the current directory. A zero
                    // height or width, or any exception, falls back to 330 by 520.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroup.xml", @"DORBEFEN_OIGroup_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroup.xml", @"DORBEFEN_OIGroup_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Set again so the resize event that follows a load is skipped.
                isFormResizedForInitialization = true;

            }
            catch { throw; }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The flag is cleared on every call, so only the first resize after a load is
                // skipped and each later after-event resizes "Rect" with the resizer built in
                // OnFormLoadAfter.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var formUID = itemEvent.CurrentForm;
                    rectangleResizer.Resize(formUID, "Rect");
                }
                isFormResizedForInitialization = false;
            }
            catch { throw; }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent;

                cflEvent = itemEvent.CFL_Event;

                // Nothing was selected, so the form is left unchanged.
                if (cflEvent.SelectedObjects == null)
                {
                    return;
                }

                string CFL_ID = cflEvent.ChooseFromListUID;

                if (CFL_ID == "CFL_1")
                {
                    SAPbouiCOM.Form formUid = itemEvent.CurrentForm;

                    try
                    {
                        formUid.Freeze(true);

                        // Only the first selected row, index 0, is used.
                        string groupCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string groupName = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup ig = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup);
                        (ig as UIUDOBean).LoadFromForm(formUid);
                        ig.U_GGrpCode = groupCode;
                        (ig as UIUDOBean).LoadToForm(formUid);

                        CylaLia.Core.UI.Tools.FormTools.SetUDSValue(formUid, "GroupName", groupName);

                        // Add mode is kept; any other mode becomes update mode so the changed
                        // group code can be saved.
                        if (formUid.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            formUid.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                    }
                    catch
                    {
                        throw;
                    }
                    finally
                    {
                        formUid.Freeze(false);
                    }
                }
            }
            catch { throw; }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool ret = (itemEvent.FormTypeEx == "DORBEFEN_OIGroup");
            return ret;
        }
        #endregion
        #region Methods
		/// <summary>
		/// Has an empty body, so the call from OnItemPressedAfter has no effect.
		/// </summary>
		private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        #endregion
    }
}
