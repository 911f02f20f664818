/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_OIGroup, and HandleEvent passes on
 * every other form. On form load it builds a RectangleResizer from the form XML's default size,
 * and later resize events use it to lay out the "Rect" items. Pressing the grpCodLnk link opens
 * another form through a menu, in find mode, and searches it for the group code on this form.
 * Choose-from-list CFL_1 and validation of listed items both read the form into an item group
 * document and write it back. The isFormResizedForInitialization flag links load and resize, and
 * the "Load" user data source counts matrix loads to suppress.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Core.Interfaces.Enums;
using CylaLia.ProcessForce.API.Documents.BOMs;
using CylaLia.ProcessForce.API.Documents.WorkCenter;
using CylaLia.ProcessForce.APi.Core.Logic;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup {

    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent {

        public ItemGroupEventHandler()
        {
            // Starting as true makes the first resize event skip resizing and only clear the flag.
            isFormResizedForInitialization = true;
            // While this list is empty, OnValidateAfter never acts.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    SAPbouiCOM.Form oForm = (SAPbouiCOM.Form)itemEvent.CurrentForm;

                    // Loads a fresh item group document from the form only to read the group code
                    // that the form currently shows.
                    var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OItemGroup) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                    var operationCode = doc.U_GGrpCode;
                    // The form opened by this menu is taken to be the active form on the next
                    // line, so nothing may activate another form in between.
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    var rForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    // The code has to be entered in find mode, and clicking item "1" then submits
                    // the search.
                    rForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;

                    (rForm.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = operationCode;
                    rForm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);

                    // Cancels the default handling of the link press, because the search above
                    // replaces it.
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
                SAPbouiCOM.Form oForm = (SAPbouiCOM.Form)itemEvent.CurrentForm;

                int loadMatrix;
                try
                {
                    // The "Load" value counts loads still to suppress. With "2", the first load is
                    // blocked and 1 is stored, the second is blocked and 0 is stored, and the
                    // third goes ahead. If the value fails to convert, the empty catch lets the
                    // load proceed.
                    loadMatrix = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                    if (loadMatrix > 0)
                    {
                        SetBubbleEvent(false);
                        oForm.DataSources.UserDataSources.Item("Load").Value = (loadMatrix - 1).ToString();
                    }
                }
                catch { }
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
                // Reacts only when the item's value actually changed and its UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form oForm = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form redrawing during the round trip, and the finally
                        // block unfreezes it even if loading fails.
                        oForm.Freeze(true);
                        var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OItemGroup) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);
                    }
                    catch (Exception e)
                    {
                        // Errors from the round trip go to the status bar as a short error and are
                        // not rethrown.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        oForm.Freeze(false);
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
                    var path = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Reads the default size from the form XML under the current directory, with
                    // the DORBEFEN_OIGroup_ prefix. If either dimension comes back as 0, for
                    // example height 0 and width 600, both fall back to 330 by 520.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception)
                {
                    // Any failure to read the XML also uses the 330 by 520 fallback.
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arms the flag so the resize event that follows a load does not resize the
                // form.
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
                // Resizes only after the action and only when the flag is clear. The flag is
                // cleared on every call, so each later resize uses rectangleResizer.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form oForm = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                    rectangleResizer.Resize(oForm, new string[] { "Rect" });
                }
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
                ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
                // A null selection, as when the list is closed without a choice, changes nothing.
                if (cflEvent.SelectedObjects == null)
                {
                    return;
                }

                if (cflEvent.ChooseFromListUID == "CFL_1")
                {
                    SAPbouiCOM.Form oForm = (SAPbouiCOM.Form)itemEvent.CurrentForm;
                    try
                    {
                        oForm.Freeze(true);
                        // Only the first selected row, index 0, is used.
                        string code = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string name = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OItemGroup) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(oForm);
                        // Changes only the group code on the loaded document, so the other values
                        // from the form are written back unchanged.
                        doc.U_GGrpCode = code;
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(oForm);

                        // The group name goes to the GroupName user data source and not to the
                        // document.
                        FormTools.SetUDSValue(oForm, "GroupName", name);

                        // Add mode is kept for a new record, and any other mode becomes update
                        // mode so the change can be saved.
                        if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE)
                        {
                            oForm.Mode = SAPbouiCOM.BoFormMode.fm_UPDATE_MODE;
                        }
                    }
                    finally
                    {
                        oForm.Freeze(false);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // This handler only acts on forms of type DORBEFEN_OIGroup.
                return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
