/*
 * Handles UI events for the item group form, registered for and filtered to form type
 * "DORBEFEN_OIGroup". Most handlers move data between the form and an IItemGroup document built by
 * UdoFactoryClass, using LoadFromForm and LoadToForm. A link press opens another form and runs a
 * find with the group code. A "Load" counter in a user data source suppresses matrix loads, and a
 * chosen group is written back through the document. Resizing uses a RectangleResizer that
 * OnFormLoadAfter builds; isFormResizedForInitialization makes the first resize after construction
 * or load do nothing.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Messages;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Attributes;
using CylaLia.Core.UI.Menu;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.API.Documents.Labor;
using CylaLia.ProcessForce.API.Documents.MaterialNeed;
using CylaLia.ProcessForce.API.Documents.MaterialRegistration;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Menu;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The attribute and HandleEvent name the same form type, so this handler only acts on events
    /// from that form.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        
        public ItemGroupEventHandler()
        {
            // Starting with the flag set means a resize event arriving before OnFormLoadAfter has
            // built rectangleResizer does not try to use it.
            isFormResizedForInitialization = true;
            ItemsToValidate = new System.Collections.Generic.List<string>();
        }
        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only the group code link button is handled; presses on any other item pass
                // through unchanged.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form = itemEvent.CurrentForm;
                    IItemGroup itemGrp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemGroup) as IItemGroup;
                    (itemGrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    // The key is read from the form's current data through the document, not from
                    // the edit box directly.
                    string key = itemGrp.U_GGrpCode;
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    var frm = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode has to be set before the value is written and "1" is clicked, so
                    // the click runs a search for the key instead of another action.
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    (frm.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = key;
                    frm.Items.Item("1").Click();

                    // Cancels the default handling of the link press, since the target form has
                    // already been opened and searched here.
                    SetBubbleEvent(false);

                }
            }
            catch (Exception ex) { throw; }
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    {
                        // The "Load" user data source works as a countdown of matrix loads to
                        // skip. A non-numeric or missing value throws, the inner catch ignores it,
                        // and the load goes ahead.
                        int value = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                        // Example: with "2", the next load is cancelled and the value becomes "1",
                        // the one after is also cancelled and it becomes "0", and later loads run
                        // normally.
                        if (value > 0)
                        {
                            SetBubbleEvent(false);
                            form.DataSources.UserDataSources.Item("Load").Value = (value - 1).ToString();
                        }
                    }
                }
                catch { }
            }
            catch (Exception ex) { throw; }
        }
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                SwitchPanel( ref  itemEvent);
            }
            catch (Exception ex) { throw; }
        }

        public override void OnValidateAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in ItemsToValidate trigger the refresh.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Loading the form into the document and straight back makes the form show
                        // the document's view of its data. Freezing avoids redrawing between the
                        // two steps.
                        IItemGroup itemgrp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemGroup) as IItemGroup;
                        (itemgrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (itemgrp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        
                    }
                    catch (Exception ex)
                    {
                        // Errors from the round trip are shown on the status bar and not rethrown.
                        // The finally block still unfreezes the form.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    string path = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Default dimensions come from the form's XML definition, found relative to
                    // the process's current directory.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");

                    // If either dimension is zero, or reading the file throws, the fixed size of
                    // 330 by 520 is used.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception ex) { rectangleResizer = new RectangleResizer(330, 520); }
                // Set again on every load so the resize that follows loading does not rescale the
                // "Rect" item.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex) { throw; }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on the after-action event and only when no initialization resize is
                // pending.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // Cleared on every call, including before-action events, so only the first resize
                // event after load or construction is skipped.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex) { throw; }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;

                // No selected objects means nothing was chosen, so the form is left unchanged.
                if (oCFLEvento.SelectedObjects == null)
                    return;

                if (oCFLEvento.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Only row 0 is read, so with several selected rows only the first is
                        // used.
                        string grpCode =
                        oCFLEvento.SelectedObjects.GetValue("U_GrpCode", 0);
                        string grpName =
                        oCFLEvento.SelectedObjects.GetValue("U_GrpName", 0);

                        IItemGroup grp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ctItemGroup);
                        (grp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // The code is set on the document, which then writes the form's data back.
                        // The name is stored separately in the "GroupName" user data source.
                        grp.U_GGrpCode = grpCode;
                        (grp as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        FormTools.SetUDSValue(form, "GroupName", grpName);
                        // Switching to update mode lets the change be saved. Add mode is kept so a
                        // new record stays in creation.
                        if(form.Mode!= SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                            form.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception ex) { throw; }
        }


        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for this form type, which limits every handler above to the
                // item group form.
                return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
            }
            catch (Exception ex) { throw; }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
    }
}
