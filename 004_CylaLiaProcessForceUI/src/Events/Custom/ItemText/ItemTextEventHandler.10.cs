/*
 * Handles SAP Business One UI events for forms of type DORBEFEN_IText, keeping an item-text
 * document's group code and the form's "GroupName" user data source in step. The group code
 * changes in two ways. Choosing a row in "CFL_1" writes the picked Code and name, and clearing the
 * "grpCodCmb" field blanks both. Each change builds a fresh document through the factory and
 * round-trips it with LoadFromForm and LoadToForm while the form is frozen. Pressing "grpCodLnk"
 * opens the group's master data form, and resizing uses a resizer built at form load plus a flag
 * that lets the first resize pass untouched.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    [EnableEvent("DORBEFEN_IText")]
    internal class ItemTextEventHandler : ApplicationItemEvent
    {
        public ItemTextEventHandler()
            : base()
        {
            // Starts true so the first OnFormResizeAfter call skips resizing and clears the flag;
            // later resizes then reach rectangleResizer.Resize.
            isFormResizedForInitialization = true;

            // Starts empty; OnValidateAfter only refreshes the document for item IDs found in this
            // list.
            ItemsToValidate = new List<string>();
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The press is cancelled in both outcomes: with no group code nothing opens,
                // otherwise master data form DORBEFEN_40 opens for that code instead of the
                // default link behaviour.
                if (itemEvent.ItemUID == "grpCodLnk")
                {
                    var form = itemEvent.CurrentForm;
                    // The document is filled from the form's current values, so an unsaved group
                    // code is still honoured.
                    CylaLia.ProcessForce.API.Documents.ItemText.IItemText doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText);
                    (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    if (string.IsNullOrEmpty(doc.U_GrpCode))
                    {

                        this.SetBubbleEvent(false);
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_40", doc.U_GrpCode, false);
                    this.SetBubbleEvent(false);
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
                // The active form is used rather than the event's form, so this assumes the
                // event's form is the one in front.
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // A missing "Load" source or a non-numeric value throws into the empty catch, and
                // the matrix then loads normally.
                try
                {
                    // The "Load" user data source works as a countdown: while it is above zero
                    // each matrix load is cancelled and the value drops by one, so a value of 2
                    // cancels two loads and the third goes through.
                    var count = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (count > 0)
                    {
                        this.SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (count - 1).ToString();
                    }
                }
                catch { }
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

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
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
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing before the round-trip and unfreezing in finally keeps the form
                        // frozen only for the refresh, even when it fails; failures go to the
                        // status bar instead of propagating.
                        form.Freeze(true);
                        
                        var doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                    // Returning here stops an item that is in ItemsToValidate from also reaching
                    // the "grpCodCmb" branch.
                    return;
                }
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    Form form = itemEvent.CurrentForm;
                    // Only an emptied field is handled here; a non-empty value is left to the
                    // choose-from-list path.
                    if (String.IsNullOrEmpty(((EditText)itemEvent.CurrentForm.Items.Item("grpCodCmb").Specific).Value))
                    {
                        itemEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").Value = "";
                        try
                        {
                            form.Freeze(true);
                            var doc1 = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText) as CylaLia.ProcessForce.API.Documents.ItemText.IItemText;
                            (doc1 as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            // Blanking U_GrpCode before LoadToForm writes the empty code back,
                            // matching the GroupName cleared above.
                            doc1.U_GrpCode = "";
                            (doc1 as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

                        }
                        catch (Exception e)
                        {
                            Core.Connection.ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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
                try
                {
                    // The default size is read from the form XML; if either dimension comes back
                    // as 0, or reading throws, the resizer falls back to 330 high and 520 wide,
                    // with height passed first.
                    var defHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    var defWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemText\\DORBEFEN_ItemTextForm.xml", "DORBEFEN_IText_");
                    if (defHeight == 0 || defWidth == 0)
                    {
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(defHeight, defWidth);
                    }
                }
                catch (Exception)
                {
                    rectangleResizer = new CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer(330, 520);
                }
                // Set so that the resize which follows loading is skipped by OnFormResizeAfter.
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
                // Resizing happens only on the after-action and only when the flag is clear.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "Rect");
                }
                // The flag is cleared on every call. After a load sets it, the first resize is
                // skipped and the next one resizes the "Rect" item.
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
                var cfl = itemEvent.CFL_Event as SAPbouiCOM.ChooseFromListEvent;
                // A cancelled list returns no selection, so nothing is frozen or changed.
                if (cfl.SelectedObjects == null)
                    return;
                var form = itemEvent.CurrentForm;
                // Freeze is called before the try so the finally always pairs it with an unfreeze.
                form.Freeze(true);
                try
                {
                    if (cfl.ChooseFromListUID == "CFL_1")
                    {
                        CylaLia.ProcessForce.API.Documents.ItemText.IItemText doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemText);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        // Only the first selected row is used, even if several were picked.
                        doc.U_GrpCode = cfl.SelectedObjects.GetValue("Code", 0);
                        (doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                        // GroupName is display-only here; the code itself goes through the
                        // document.
                        form.DataSources.UserDataSources.Item("GroupName").ValueEx = cfl.SelectedObjects.GetValue("U_GrpName", 0);
                        // Moving from OK mode to update mode marks the form as changed so the new
                        // group can be saved; other modes, such as add, stay as they are.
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

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            try
            {
                try
                {
                    // The group name is cleared on every status change, and the empty catch
                    // ignores a form without a "GroupName" source.
                    menuEvent.CurrentForm.DataSources.UserDataSources.Item("GroupName").ValueEx = "";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only forms of type DORBEFEN_IText are handled, matching the EnableEvent attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_IText";
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs for every handled event but takes no action.
        /// </summary>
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
