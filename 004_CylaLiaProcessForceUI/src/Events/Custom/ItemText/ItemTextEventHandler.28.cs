/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_IText". It opens a group
 * master-data form from a link button, lets a "Load" counter cancel matrix loads, and fills the
 * group code and name from a choose-from-list. It also resizes the "Rect" item when the form is
 * resized. Most handlers follow one pattern: create an empty IItemText through UdoFactoryClass,
 * copy the form's current values into it with LoadFromForm, change a field, then write it back
 * with LoadToForm while the form is frozen. OnFormLoadAfter creates rectangleResizer and
 * OnFormResizeAfter uses it, so a resize can only run after the load handler.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.UdoObjects;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.Logger;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with the initialization flag set, so the first resize event is skipped, and with
        /// an empty ItemsToValidate list, which this class only reads in OnValidateAfter.
        /// </summary>
        public ItemTextEventHandler() : base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }
        [NLog]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The link button reads the form into a bean and opens the "DORBEFEN_40"
                // master-data form for its group code; with an empty code nothing opens.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                    (itemText as UIUDOBean).LoadFromForm(form);
                    if (String.IsNullOrEmpty(itemText.U_GrpCode))
                    {
                        // Cancelling the event stops the default handling of the press, both here
                        // and after the form has been opened.
                        SetBubbleEvent(false);
                        return;
                    }

                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode, false);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                // Rethrows the exception unchanged, so callers see its original stack trace; every
                // other handler uses the same pattern.
                throw;
            }
        }

        [NLog()]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Uses the application's active form rather than the form carried by the event.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" acts as a countdown: while it is positive, each matrix load is
                    // cancelled and the value drops by one, so "2" cancels the next two loads and
                    // leaves "0".
                    Int32 load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // The empty catch lets the load go ahead when the "Load" data source is
                    // missing or its value is not an integer.
                    if (load > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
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
        [NLog()]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SwitchPanel has an empty body, so pressing any item after the fact has no effect
                // here.
                SwitchPanel(ref itemEvent);
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [NLog()]
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [NLog()]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A changed item that is in ItemsToValidate makes the form round-trip through the
                // bean, so it is refreshed with the bean's view of its own values.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops repaints during the reload; the finally block unfreezes
                        // the form even when loading fails.
                        form.Freeze(true);
                        IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                        (itemText as UIUDOBean).LoadFromForm(form);
                        (itemText as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the reload are shown as a short status-bar error and are not
                        // thrown.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                else if (itemEvent.ItemUID == "grpCodCmb")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // The field is read as an EditText, and only an empty value triggers the
                    // reset.
                    if (String.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                            (itemText as UIUDOBean).LoadFromForm(form);
                            itemText.U_GrpCode = "";
                            (itemText as UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception ex)
                        {
                            CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [NLog()]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default height and width are read from the form's XML definition, found
                    // under the process's current directory.
                    int defaultHeight = RectangleResizer.GetDefaultHeight(
                                                    System.Environment.CurrentDirectory +
                                                    "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml",
                                                "DORBEFEN_IText_");
                    int defaultWidth = RectangleResizer.GetDefaultWidth(
                                                    System.Environment.CurrentDirectory +
                                                    "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml",
                                                "DORBEFEN_IText_");
                    // If either dimension comes back as zero, or reading the XML throws, the
                    // fallback is 330 by 520, passed as height then width.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag makes the next resize event skip resizing, so the form's first
                // layout is left as loaded.
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [NLog()]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on after-action events that are not flagged. The flag is cleared on
                // every call, so after a load the first event is skipped and the second resizes
                // "Rect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [NLog()]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent cflEvent = (ChooseFromListEvent)itemEvent.CFL_Event;
                // If no selection comes back, the form is left untouched.
                if (cflEvent.SelectedObjects != null)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    // The form is frozen before the try block, so the finally block always
                    // unfreezes it once the freeze has happened.
                    form.Freeze(true);
                    try
                    {
                        string UID = cflEvent.ChooseFromListUID;
                        switch (UID)
                        {
                            // For "CFL_1" the code and group name are taken from the first
                            // selected row (index 0); any other list UID is ignored.
                            case "CFL_1":
                                IItemText itemText = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemText) as IItemText;
                                (itemText as UIUDOBean).LoadFromForm(form);
                                itemText.U_GrpCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                                (itemText as UIUDOBean).LoadToForm(form);
                                form.DataSources.UserDataSources.Item("GroupName").ValueEx = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                                // Putting the form into Update mode marks the new group as
                                // unsaved; forms in other modes keep their mode.
                                if (form.Mode == BoFormMode.fm_OK_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                                break;
                        }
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
        /// <summary>
        /// Empty; OnItemPressedAfter calls it for every press.
        /// </summary>
        private void SwitchPanel(ref PItemEvent itemEvent)
        { }
        [NLog()]
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // Every status change clears the displayed group name; errors such as a
                    // missing "GroupName" data source are swallowed.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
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
        [NLog()]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for events whose form type is "DORBEFEN_IText".
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception ex)
            {
                throw;
            }

        }
        [NLog()]
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
