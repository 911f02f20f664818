/*
 * Handles SAP Business One UI events for the DORBEFEN_IText form. It mainly manages the group code
 * that links an item text to its group. Each edit builds an item text document from the form with
 * LoadFromForm, adjusts it, and writes it back with LoadToForm inside a freeze/unfreeze pair.
 * OnFormLoadAfter must run before resizing, because it creates the shared rectangleResizer and
 * sets isFormResizedForInitialization. OnFormResizeAfter reads that flag so it skips the first
 * resize after a load and resizes the "Rect" item on later ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Events.Interfaces;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Documents.Act;
using CylaLia.ProcessForce.API.Documents.ItemText;



namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
        {
            // Starts as true so the first resize event after construction is skipped, just as
            // after a form load.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }


        /// <summary>
        /// Pressing grpCodLnk opens the master data form for the current group code. The press is
        /// cancelled either way, so the default link action never runs.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    var form = itemEvent.CurrentForm;
                    IItemText itemText = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText);
                    (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                    // With no group code on the form there is nothing to open, so the press is
                    // simply swallowed.
                    if (string.IsNullOrEmpty(itemText.U_GrpCode))
                    {
                        SetBubbleEvent(false);
                        return;
                    }
                    CylaLia.ProcessForce.API.UI.FormOpener.OpenMasterDataForm("DORBEFEN_40", itemText.U_GrpCode);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Uses the "Load" user data source as a countdown of matrix loads to suppress. For
        /// example, a value of "2" blocks this load and stores "1", the next load stores "0", and
        /// the load after that goes through.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The counter is read from the application's active form, not from
                // itemEvent.CurrentForm.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    // If "Load" is missing or not numeric, the inner empty catch swallows the
                    // error and the load proceeds normally.
                    var col = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (col > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (col - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception exc)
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
            catch (Exception exc)
            {
                throw;
            }
        }
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only changed items listed in ItemsToValidate are handled here. The constructor
                // creates the list empty. The document is loaded from the form and written
                // straight back, so the form redisplays its own values as the document object sees
                // them.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        IItemText itemText = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as IItemText;
                        (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                        (itemText as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception exc)
                    {
                        (ConnectionHolder.Application.StatusBar).SetText(exc.Message);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    // Returning here means a validated item never reaches the grpCodCmb check
                    // below.
                    return;
                }
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    
                    // Despite its name, grpCodCmb is read as an EditText. The work below runs only
                    // when the user has emptied it.
                    if (string.IsNullOrEmpty((itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific as EditText).Value))
                    {
                        // Clears the displayed group name so it stays in step with the empty group
                        // code written below.
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            IItemText itemText = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText) as IItemText;
                            (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                            itemText.U_GrpCode = "";
                            (itemText as API.Core.UIUDOBean).LoadToForm(form);
                        }
                        catch (Exception exc)
                        {
                            (ConnectionHolder.Application.StatusBar).SetText(exc.Message);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
              
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the resizer from the default height and width stored for this form in its XML
        /// definition under the working directory. If either value is 0, or reading the file
        /// throws, it falls back to 330 by 520.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                int height;
                int width;
                try
                {
                    height = RectangleResizer.GetDefaultHeight(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml",
                        @"DORBEFEN_IText_");
                    width = RectangleResizer.GetDefaultWidth(
                        Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemText\DORBEFEN_ItemTextForm.xml",
                        @"DORBEFEN_IText_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception exc)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Marks the next resize event as the one produced by the load, so
                // OnFormResizeAfter skips it.
                isFormResizedForInitialization = true;
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only on the after-phase event, and only when this resize was not flagged
                // as part of initialization.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "Rect" });
                }
                // The flag is cleared on every call, so only one resize is skipped after each
                // load.
                isFormResizedForInitialization = false;
            }
            catch (Exception exc)
            {
                throw;
            }
        }
        /// <summary>
        /// Applies a selection from CFL_1 to the form. Only row 0 of the selection is used. The
        /// Code becomes the document's group code and U_GrpName becomes the displayed group name.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {

                var cflEvent = itemEvent.CFL_Event;
                // A cancelled choose-from-list yields no selected objects, so nothing is changed.
                if (cflEvent.SelectedObjects == null) return;

                var form = itemEvent.CurrentForm;
                // The freeze is released in finally, so a failure during the update cannot leave
                // the form frozen.
                form.Freeze(true);
                try
                {
                    var uid = cflEvent.ChooseFromListUID;
                    if (uid == "CFL_1")
                    {
                        IItemText itemText = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ItemText);
                        (itemText as API.Core.UIUDOBean).LoadFromForm(form);
                        itemText.U_GrpCode = cflEvent.SelectedObjects.GetValue("Code", 0);
                        (itemText as API.Core.UIUDOBean).LoadToForm(form);
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = cflEvent.SelectedObjects.GetValue("U_GrpName", 0);
                        // Moving from OK to Update mode lets the form treat the new group as an
                        // unsaved change. Other modes, such as Add, are left as they are.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;

                    }
                }
                finally
                {
                    form.Freeze(false);
                }

            }
            catch (Exception exc)
            {
                throw;
            }
        }

        #region Switch Panel
        void SwitchPanel(ref PItemEvent itemEvent)
        {

        }

        #endregion Switch Panel
        /// <summary>
        /// Clears the displayed group name whenever the form status changes. A missing GroupName
        /// data source is ignored.
        /// </summary>
        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only forms of type DORBEFEN_IText are routed to this handler.
            try { return itemEvent.FormTypeEx == "DORBEFEN_IText"; }
            catch (Exception exc)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { }
            catch (Exception exc)
            {
                throw;
            }
        }
    }
}
