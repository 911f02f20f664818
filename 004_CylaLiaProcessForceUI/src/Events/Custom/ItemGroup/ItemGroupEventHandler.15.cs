/*
 * Handles SAP Business One events for DORBEFEN_OIGroup forms, keeping an item group UDO from
 * UdoFactoryClass in step with the form. Most edits load the UDO from the form, change it, and
 * write it back with LoadToForm while the form is frozen. A link press opens another form in find
 * mode and searches by the group code. A counter in the "Load" user data source suppresses matrix
 * loads, and a flag makes the first resize after construction or load skip the RectangleResizer.
 */
using SAPbouiCOM;
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API.Documents.Tools.Validation;
using CylaLia.ProcessForce.API.Documents.Items;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.UI.Events.UDF;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.SimpleBaseDocuments;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {

        /// <summary>
        /// Starts with the flag set, so the first resize does not use the resizer, which only
        /// OnFormLoadAfter creates. ItemsToValidate starts empty, so OnValidateAfter acts only once
        /// item IDs are added.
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
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var frm = itemEvent.CurrentForm;
                    // The group code comes from a UDO loaded with the current form values, so a
                    // value typed but not yet saved is used.
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (udo as UIUDOBean).LoadFromForm(frm);

                    string oprCod = udo.U_GGrpCode;
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    var frm2 = ConnectionHolder.Application.Forms.ActiveForm;
                    // The code is written after find mode is set so it becomes the search
                    // criterion, and clicking item "1" runs the search.
                    frm2.Mode = BoFormMode.fm_FIND_MODE;

                    (frm2.Items.Item("oprCodBox").Specific as EditText).Value = oprCod;
                    frm2.Items.Item("1").Click(BoCellClickType.ct_Regular);

                    // Cancels the default handling of the link press, so only the search above
                    // runs.
                    SetBubbleEvent(false);
                }
                


            }
            catch (Exception)
            {
                throw;
            }


        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                var frm = itemEvent.CurrentForm;
                // If the "Load" source is missing or not an integer, the error is ignored and the
                // matrix loads normally.
                try
                {
                    // "Load" counts down the matrix loads to suppress. For example, 2 blocks the
                    // next two loads (2 to 1, then 1 to 0) and lets the third one run.
                    var txtfrz = frm.DataSources.UserDataSources.Item("Load");
                    var value = Convert.ToInt32(txtfrz.Value);
                    if (value > 0)

                    {
                        SetBubbleEvent(false);
                        txtfrz.Value = (value - 1).ToString();
                    }

                }
                catch
                {
                }

            }
            catch (Exception)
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Only a changed value in a listed item triggers the round trip. LoadFromForm then
                // LoadToForm refreshes the form from the UDO's handling of the edited values.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var frm = itemEvent.CurrentForm;
                    try
                    {
                        frm.Freeze(true);
                        var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                        (udo as UIUDOBean).LoadFromForm(frm);
                        (udo as UIUDOBean).LoadToForm(frm);
                    }
                    catch (Exception ex)
                    {

                        // Errors go to the status bar instead of being raised, and the finally
                        // block unfreezes the form either way.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        frm.Freeze(false);

                    }
                }



            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                string fileName = @"\UI\Forms\Custom\ItemGroup\DORBEFEN_ItemGroupForm.xml";
                try
                {
                    // The default size is read from the form XML under the current directory. A
                    // zero height or width, or any error while reading, falls back to 330 by 520.
                    int height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + fileName, "DORBEFEN_OIGroup_");
                    int width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + fileName, "DORBEFEN_OIGroup_");

                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);

                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);

                    }

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);

                }
                // Set again so the resize that follows loading does not run the new resizer.
                isFormResizedForInitialization = true;


            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Skips the first resize after construction or load, then clears the flag so later
                // resizes call Resize with the "Rect" item.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var frm = itemEvent.CurrentForm;
                    rectangleResizer.Resize(frm, new string[] { "Rect" });

                }
                isFormResizedForInitialization = false;


            }
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                var CFLEvent = itemEvent.CFL_Event;
                // Nothing changes when no selection is returned.
                if (CFLEvent.SelectedObjects != null)
                {
                    var CFLUID = CFLEvent.ChooseFromListUID;
                    if (CFLUID == "CFL_1")
                    {
                        var frm = itemEvent.CurrentForm;
                        try
                        {
                            frm.Freeze(true);
                            // Only the first selected row, index 0, is used.
                            string OpenItemCode = CFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                            string OpenItemName = CFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                            var udo = (IItemGroup)(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup));
                            (udo as UIUDOBean).LoadFromForm(frm);
                            udo.U_GGrpCode = OpenItemCode;
                            (udo as UIUDOBean).LoadToForm(frm);
                            // The name goes into a user data source, while only the code is
                            // written through the UDO.
                            FormTools.SetUDSValue(frm, "GroupName", OpenItemName);
                            // Any mode other than add, including find, becomes update so the
                            // change can be saved. A new record stays in add mode.
                            if (frm.Mode != BoFormMode.fm_ADD_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }

                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
                }

            }
            catch (Exception)
            {

                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This handler only receives events from forms of type DORBEFEN_OIGroup.
            return itemEvent.FormTypeEx == "DORBEFEN_OIGroup";
        }



        private void SwitchPanel(ref PItemEvent itemEvent)
        {



        }
    }
}
