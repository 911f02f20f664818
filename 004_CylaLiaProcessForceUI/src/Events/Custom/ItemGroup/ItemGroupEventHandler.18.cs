/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_OIGroup", with an item-group
 * document from UdoFactoryClass as the carrier between form and data: each handler loads it from
 * the form, reads or changes it, and may write it back. Pressing the "grpCodLnk" link opens
 * another form and searches it by the group's U_GGrpCode. A choose-from-list pick stores the
 * chosen code in the document and its name in a user data source. A "Load" counter in a user data
 * source suppresses matrix loads. The rectangleResizer built in OnFormLoadAfter is used later by
 * OnFormResizeAfter, and the isFormResizedForInitialization flag makes that handler skip the first
 * resize after construction or load.
 */
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Callback.ChooseFromList;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        // Set when the form loads; rescales the frame rectangle on resize.
        private RectangleResizer rectangleResizer;



        public ItemGroupEventHandler() : base()
        {
            // Starting true means the first resize event only clears the flag, so Resize is not
            // reached while rectangleResizer is still unset.
            base.isFormResizedForInitialization = true;
            // OnValidateAfter reacts only to item UIDs in this list, and it starts empty.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only this link is intercepted; any other press bubbles as usual.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var currentForm = itemEvent.CurrentForm;

                    CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup ItemGroup;
                    // The document is created empty and filled from the current form so that
                    // U_GGrpCode reflects what is on screen.
                    ItemGroup = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ItemGroup) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                    ItemGroup.LoadFromForm(currentForm);

                    string prCode = ItemGroup.U_GGrpCode;

                    // The code relies on the form opened by this menu becoming the active form,
                    // which the next line fetches.
                    CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();

                    Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode makes the value written below a search criterion, and clicking
                    // item "1" then runs the search.
                    oForm.Mode = BoFormMode.fm_FIND_MODE;

                    (oForm.Items.Item("oprCodBox").Specific as EditText).Value = prCode;
                    oForm.Items.Item("1").Click();
                    // Stops default processing of the link press, because the handler has already
                    // opened and searched the target form.
                    base.SetBubbleEvent(false);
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
                Form currentForm = itemEvent.CurrentForm;

                try
                {
                    // "Load" acts as a countdown: at "2" this load is cancelled and "1" stored,
                    // then "0", after which loads pass. A missing source or non-numeric value is
                    // swallowed and the load proceeds.
                    int load = Convert.ToInt32(currentForm.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        base.SetBubbleEvent(false);
                        currentForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }

                return;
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
                return;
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
                // Nothing happens unless the value actually changed and the item is listed.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var currentForm = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing prevents repainting during the round trip, and the finally
                        // block unfreezes even when an error is shown on the status bar and
                        // swallowed.
                        currentForm.Freeze(true);

                        CylaLia.ProcessForce.API.Core.UIUDOBean Item =
                            (UdoFactoryClass.CreateDocument(string.Empty,
                            CylaLia.ProcessForce.API.Core.ObjectTypes.ItemGroup) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup);

                        // Loading from the form and straight back rewrites the form from the
                        // document's state.
                        Item.LoadFromForm(currentForm);
                        Item.LoadToForm(currentForm);

                        return;
                    }
                    catch (Exception ex) { ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error); return; }              
                    finally
                    {
                        currentForm.Freeze(false);
                    }
                }

                return;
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
                    string relativePath = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                    // Both sizes are read from the form XML under the current directory. If either
                    // is 0, or reading throws, the fixed 330 x 520 fallback is used.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + relativePath, "DORBEFEN_OIGroup_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + relativePath, "DORBEFEN_OIGroup_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Re-arms the flag so the resize that follows loading does not rescale "Rect".
                base.isFormResizedForInitialization = true;
                return;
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
                // Only after-action resizes that are not the initialization one rescale "Rect",
                // and the flag is cleared after every resize so later ones do.
                if (!itemEvent.BeforeAction && !base.isFormResizedForInitialization)
                {
                    var currentForm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(currentForm, new string[] { "Rect" });
                }

                base.isFormResizedForInitialization = false;
                return;
            }
            catch (Exception ex)
            {
                throw;
            }
        }


       

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            {
                try
                {
                    IChooseFromListEvent oCFLE;
                    oCFLE = itemEvent.CFL_Event;
                    // A null selection, as when the list is closed without choosing, leaves the
                    // form untouched.
                    if (oCFLE.SelectedObjects == null)
                    {
                        return;
                    }

                    string sCFL_ID = oCFLE.ChooseFromListUID;

                    // Only "CFL_1" is handled; other choose-from-lists fall through to the final
                    // return.
                    if (sCFL_ID == "CFL_1")
                    {
                        var currentForm = itemEvent.CurrentForm;

                        try
                        {
                            currentForm.Freeze(true);

                            // Only row 0 of the selection is read, so any further selected rows
                            // are ignored.
                            string Code = oCFLE.SelectedObjects.GetValue("U_GrpCode", 0);
                            string Name = oCFLE.SelectedObjects.GetValue("U_GrpName", 0);
                            CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup ItemGroup
                                = UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.ItemGroup);

                            ItemGroup.LoadFromForm(currentForm);
                            // Only the code goes into the document; the name is kept separately in
                            // the "GroupName" user data source below.
                            ItemGroup.U_GGrpCode=Code;

                            ItemGroup.LoadToForm(currentForm);
                            FormTools.SetUDSValue(currentForm, "GroupName", Name);

                            // Switching to update mode lets the changed code be saved; a form in
                            // add mode stays in add mode.
                            if (currentForm.Mode != BoFormMode.fm_ADD_MODE)
                                currentForm.Mode = BoFormMode.fm_UPDATE_MODE;

                            return;
                        }
                        finally
                        {
                            currentForm.Freeze(false);
                        }
                    }


                    return;
                }
                catch (Exception ex)
                {
                    throw;
                }
            }
        }


        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Events from any other form type are not handled.
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }
        #region PANELS


        #region SWITCH PANEL ON PANEL CHANGING

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
           
        }




        #endregion



        #endregion

    }
}
