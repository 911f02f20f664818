/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_OIGroup", which
 * HandleEvent uses as the filter. Most handlers read the form into a fresh IItemGroup document,
 * change it, and write it back to the form. OnFormLoadAfter builds the shared rectangleResizer and
 * sets isFormResizedForInitialization, and OnFormResizeAfter uses that flag to skip the first
 * resize after load. A "Load" user data source acts as a countdown that cancels matrix loads.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    [LogExceptions]
    [TraceSources]
    [EnableEvent("DORBEFEN_OIGroup")]
    class ItemGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize after construction is skipped. ItemsToValidate
        /// starts empty, so OnValidateAfter reacts only to item UIDs added to it.
        /// </summary>
        public ItemGroupEventHandler() : base()
        {
            this.isFormResizedForInitialization = true;
            this.ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // Only the group-code link button is intercepted; all other presses pass through
                // untouched.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form form = itemEvent.CurrentForm;

                    // An empty document is filled from the form just to read the current group
                    // code.
                    IItemGroup udoGrp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                    (udoGrp as UIUDOBean).LoadFromForm(form);
                    string code = udoGrp.U_GGrpCode;

                    // Relies on the activated menu's form becoming the active form, which the next
                    // line reads.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_38").Activate();
                    Form tempForm = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode must be set before the code is written, so that clicking item "1"
                    // searches for that code.
                    tempForm.Mode = BoFormMode.fm_FIND_MODE;
                    (tempForm.Items.Item("oprCodBox").Specific as EditText).Value = code;
                    tempForm.Items.Item("1").Click();

                    // Clearing the bubble flag cancels the default link behaviour, since the
                    // target form is already opened here.
                    this.SetBubbleEvent(false);

                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                int load;
                try
                {
                    // The value counts down once per suppressed load. For example, "2" cancels
                    // this load and stores "1", the next load stores "0", and the third load runs.
                    // A missing or non-numeric value throws, is swallowed, and the load proceeds.
                    load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch { }

            }
            catch (Exception t)
            {
                throw;
            }
        }


        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                this.SwitchPanel(ref itemEvent);
            }
            catch (Exception t)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // ItemChanged skips validations where the value was left as it was.
                if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing batches the form updates, and the finally block unfreezes even
                        // on error.
                        form.Freeze(true);

                        // The form is round-tripped through the document so it shows what the
                        // document holds after reading it.
                        IItemGroup udoGrp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                        (udoGrp as UIUDOBean).LoadFromForm(form);
                        (udoGrp as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Errors go to the status bar instead of propagating, so validation
                        // continues.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception t)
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
                    // Default height and width are read from the form XML under the current
                    // directory, using the given prefix.
                    var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + path, "DORBEFEN_OIGroup_");
                    // If either dimension is zero, the hard-coded 330 by 520 size (height, width)
                    // is used instead.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        this.rectangleResizer = new RectangleResizer(330, 520);
                    else
                        this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception e)
                {
                    // Any failure reading the XML also falls back to 330 by 520.
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                // This makes the resize triggered by loading skip rectangle resizing.
                this.isFormResizedForInitialization = true;
            }
            catch (Exception t)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                // Resizing runs only after the action, and not for the initial resize following
                // load or construction.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // The flag is cleared on every call, so only one resize is ever skipped per load.
                this.isFormResizedForInitialization = false;
            }
            catch (Exception t)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvent = itemEvent.CFL_Event;
                // No selection, such as a cancelled list, leaves the form unchanged.
                if (oCFLEvent.SelectedObjects == null) return;
                if (oCFLEvent.ChooseFromListUID == "CFL_1")
                {
                    Form Form = itemEvent.CurrentForm;
                    try
                    {
                        Form.Freeze(true);

                        // Only the first selected row (index 0) is used.
                        string code = oCFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        string name = oCFLEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        IItemGroup udoGrp = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGroup) as IItemGroup;
                        (udoGrp as UIUDOBean).LoadFromForm(Form);
                        udoGrp.U_GGrpCode = code;
                        (udoGrp as UIUDOBean).LoadToForm(Form);
                        // The name goes into the "GroupName" user data source rather than into the
                        // document.
                        FormTools.SetUDSValue(Form, "GroupName", name);
                        // Add mode is kept; any other mode becomes update so the changed code can
                        // be saved.
                        if (Form.Mode != BoFormMode.fm_ADD_MODE)
                            Form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                    finally
                    {
                        Form.Freeze(false);
                    }
                }
            }
            catch (Exception t)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from the item group form are routed to this handler.
                return (itemEvent.FormTypeEx == "DORBEFEN_OIGroup");
            }
            catch (Exception t)
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
    }
}
