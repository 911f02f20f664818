/*
 * Handles item events for one custom form, but only when its form type matches the check in
 * HandleEvent. Each handler first calls the base handler and then works on the event's current
 * form. Several handlers build an empty IItemPhrase document, fill it from the form with
 * LoadFromForm, and, after any change, write it back with LoadToForm while the form is frozen. The
 * constructor, OnFormLoadAfter and OnFormResizeAfter share the isFormResizedForInitialization
 * flag, so the first resize after load is skipped. rectangleResizer must be created in
 * OnFormLoadAfter before any later resize uses it.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventHandlers;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        // Set when the form loads; rescales the frame rectangle on resize.
        private RectangleResizer rectangleResizer;
        /// <summary>
        /// Sets the flag so that the first resize does not rescale the frame. It also makes
        /// PhCodeETB the one control whose validation reloads the document.
        /// </summary>
        public itemPhrasesEventHandler():base()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { ItemPhrasesForm.Controls.PhCodeETB};
        }
        [Log]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnMatrixLoadBefore(FormUID, ref itemEvent);
            try
            {
                Form form = itemEvent.CurrentForm;
                int loadCounter = 0;
                try
                {
                    // The "Load" user data source holds a countdown of matrix loads to suppress.
                    // For example, a value of 2 cancels the next two loads: the stored value goes
                    // to 1, then to 0. A value that does not parse, or a missing data source,
                    // falls into the catch and leaves the load untouched.
                    loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (loadCounter > 0)
                    {
                        // Cancelling the bubble stops the platform from loading the matrix this
                        // time.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (--loadCounter).ToString();
                        return;
                    }
                }
                catch
                {
                    return;
                }


            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedBefore(FormUID, ref itemEvent);
            try
            {
                // The group code link opens another form. It searches that form for the group code
                // currently held in this form's data.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form form = itemEvent.CurrentForm;
                    IItemPhrase phrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseUDO) as IItemPhrase;
                    phrase.LoadFromForm(form);
                    string itemRef = phrase.U_GrpCode;
                    // Activating the menu opens the target form and makes it active, which is why
                    // ActiveForm is read only after this call.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    form = ConnectionHolder.Application.Forms.ActiveForm;
                    // In find mode, entering the code and clicking item "1" runs a search for that
                    // code. SetBubbleEvent(false) then suppresses the default handling of the link
                    // press.
                    form.Mode = BoFormMode.fm_FIND_MODE;
                    (form.Items.Item("oprCodBox").Specific as EditText).Value = itemRef;
                    form.Items.Item("1").Click();
                    SetBubbleEvent(false);
                }

            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnItemPressedAfter(FormUID, ref itemEvent);
            try
            {
                SwitchPanel(ref itemEvent);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnValidateAfter(FormUID, ref itemEvent);
            try
            {
                // Reacts only when the control's content actually changed and the control is in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {

                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing hides the redraw while the document is read from the form and
                        // written back to it. The finally block unfreezes the form even if the
                        // round trip fails.
                        form.Freeze(true);
                        IItemPhrase phrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseUDO) as IItemPhrase;
                        phrase.LoadFromForm(form);
                        phrase.LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors from the round trip appear on the status bar instead of
                        // propagating, so the validate event itself completes.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
                return;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            base.OnFormLoadAfter(FormUID, ref itemEvent);
            try
            {

                try
                {
                    // Reads the default height and width for the frame from the form XML under the
                    // current directory. If either value is 0, or reading throws, the fixed size
                    // 330 by 520 is used instead.
                    int height = RectangleResizer.GetDefaultHeight($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    int width = RectangleResizer.GetDefaultWidth($"{System.Environment.CurrentDirectory}\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception) { rectangleResizer = new RectangleResizer(330, 520); }

                // Setting the flag again means the resize that follows this load is ignored, so
                // the frame keeps its initial size.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {

            base.OnFormResizeAfter(FormUID, ref itemEvent);
            try
            {

                // Rescales only in the after-action phase and only when the flag is clear. The
                // flag is cleared on every call, so after a load the first resize event is skipped
                // and each later one rescales.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, ItemPhrasesForm.Controls.Rectangle);

                }
                isFormResizedForInitialization = false;
                return;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {

            base.OnChooseFromListAfter(FormUID, ref itemEvent);
            try
            {
                IChooseFromListEvent CFL_Event = itemEvent.CFL_Event;
                // Returns when there is no choose-from-list event or no selection, as when the
                // list is cancelled.
                if (CFL_Event?.SelectedObjects == null)
                    return;
                if (CFL_Event.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Takes U_GrpCode from the first selected row only (index 0). It then
                        // stores that value in the document rebuilt from the form and writes the
                        // document back. Unlike validation, errors here propagate after the
                        // finally block unfreezes the form.
                        string grp=CFL_Event.SelectedObjects.GetValue("U_GrpCode", 0);
                        IItemPhrase phrase = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemPhraseUDO) as IItemPhrase;
                        phrase.LoadFromForm(form);
                        phrase.U_GrpCode = grp;
                        phrase.LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
                return;
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
        [Log]
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        [Log]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Limits this handler to events whose form type matches exactly; events from any
                // other form type are not handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
            }
        }
    }
}
