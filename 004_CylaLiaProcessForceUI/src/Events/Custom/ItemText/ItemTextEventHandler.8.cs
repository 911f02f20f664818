/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText". It opens a linked
 * master-data form for the group code, refreshes or clears group fields after validation, fills
 * the group code and name from a choose-from-list pick, and rescales the layout on resize. Most
 * handlers follow the same pattern: build an item-text object with UdoFactoryClass, copy the form
 * into it with LoadFromForm, change a field, then write it back with LoadToForm, all while the
 * form is frozen. OnFormLoadAfter builds the rectangleResizer that OnFormResizeAfter uses, and the
 * two share the isFormResizedForInitialization flag.
 */
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM.Framework;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;
using UIEvents = CylaLia.Core.UI.Events;
using System.Runtime.CompilerServices;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : UIEvents.ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starting with the flag set means the first resize event is skipped, even one that
            // arrives before OnFormLoadAfter runs.
            this.isFormResizedForInitialization = true;
            // OnValidateAfter refreshes the form only for item IDs in this list, so while it is
            // empty that branch never fires.
            ItemsToValidate = new List<string>();
        }


        public override void OnItemPressedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {



            try
            {
                
                    // The event is cancelled in both cases so the default link behaviour does not
                    // run. With an empty group code nothing opens, and otherwise form
                    // "DORBEFEN_40" opens keyed by that code.
                    if (itemEvent.ItemUID == "grpCodLnk")
                    {

                        SAPbouiCOM.Form form = itemEvent.CurrentForm;
                        IItemText itemText = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MasterData_ItemText);
                        (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                        if (string.IsNullOrEmpty(itemText.U_GrpCode))
                        {
                            SetBubbleEvent(false);
                            return;
                        }
                        FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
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
                // The active form is used here, not itemEvent.CurrentForm.
                var form = ConnectionHolder.Application.Forms.ActiveForm;
            int clickCounter;
            try
            {
                // The "Load" user data source is a countdown of matrix loads to suppress. Each
                // suppressed load lowers it by one, so a value of "2" cancels the next two loads
                // and then lets loads through once it reaches 0. A missing data source or a
                // non-numeric value is swallowed, and the load proceeds.
                clickCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (clickCounter > 0)
                {
                    SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (clickCounter - 1).ToString();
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
            catch (Exception)
            {

                throw;
            }
        }

        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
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

               // Round-tripping the form through the bean rewrites the form from the object's
               // values after a watched item changes. Any error is shown on the status bar instead
               // of being thrown.
               if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                    try
                    {
                        // The finally block unfreezes the form even when loading fails, so the
                        // form is not left frozen.
                        form.Freeze(true);
                        var itemText = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MasterData_ItemText) as IItemText;
                        (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                        (itemText as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // Only an emptied group field is acted on: the group name and the bean's
                    // U_GrpCode are both cleared. A non-empty value leaves everything unchanged.
                    if (String.IsNullOrEmpty(((SAPbouiCOM.EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            var itemText = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MasterData_ItemText) as IItemText;
                            (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                            itemText.U_GrpCode = "";
                            (itemText as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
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
                int defaultHeight = 330;
                int defaultWidth = 520;

                try
                {
                    // Height and width come from the form's XML definition under the current
                    // directory. A zero for either value, or any exception, falls back to 330 high
                    // by 520 wide.
                    defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    if (defaultHeight == 0 || defaultWidth == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                    }

                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }

                // Setting the flag again makes the first resize after a load a no-op, since the
                // layout is still at its initial size.
                this.isFormResizedForInitialization = true;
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

                // Only after-action events resize. The flag is cleared on every call, so exactly
                // one resize event is skipped after construction or load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    this.rectangleResizer.Resize(form, "Rect");
                }
                this.isFormResizedForInitialization = false;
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
                var cflEvent = itemEvent.CFL_Event;

                // When no rows were selected there is nothing to copy, and the form is left
                // unfrozen and unchanged.
                if (cflEvent.SelectedObjects is null)
                    return;

                var form = itemEvent.CurrentForm;
                // Freeze is called before the try, so the finally block only unfreezes a form that
                // was actually frozen.
                form.Freeze(true);
                try
                {
                    // Row 0's "Code" goes into the bean and its "U_GrpName" into the unbound
                    // GroupName field.
                    if (cflEvent.ChooseFromListUID == "CFL_1")
                    {
                        IItemText itemText = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.MasterData_ItemText);
                        (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                        itemText.U_GrpCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                        (itemText as API.Core.UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // Switching from OK to Update mode tells the form that data changed, so
                        // the user can save the new group.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                }


            }
            catch (Exception)
            {

                throw;
            }

        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            

             try
                {
                    // GroupName is a user data source rather than a bean field, so it is blanked
                    // by hand whenever the form status changes. Failures, such as the data source
                    // not existing on the current form, are ignored.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                    
                }
                catch (Exception)
                {

                }

        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type "DORBEFEN_IText" are handled, matching the
                // EnableEvent attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";

            }
            catch (Exception)
            {

                throw;
            }

        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
            }
            catch (Exception)
            {

                throw;
            }
        }
    }
}
