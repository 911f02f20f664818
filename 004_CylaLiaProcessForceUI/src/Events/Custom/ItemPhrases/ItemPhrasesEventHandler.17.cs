/*
 * Handles the UI events of forms whose type is "DORBEFEN_OIPhra". Validation and choose-from-list
 * events round-trip the form through an item phrase document object: its values are read from the
 * form, optionally changed, and written back. The group code link opens another form through a
 * menu and searches it for the current group code. Form load builds a resizer from dimensions in
 * the form's XML definition, and later resize events use it. Load and resize share
 * isFormResizedForInitialization and rectangleResizer, so load has to run before any resize that
 * rescales.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Attributes;
using CylaLia.ProcessForce.UI.Events.Decorators;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        #region Constructor

        //Override the Constructor in order to add initialization code to fields
        public itemPhrasesEventHandler()
            : base()
        {
            // Starting as true makes the first after-action resize event skip rescaling, because
            // rectangleResizer is only built in OnFormLoadAfter.
            isFormResizedForInitialization = true;
            // Only the phrase code edit box triggers the round trip in OnValidateAfter.
            ItemsToValidate = new List<string>()
            {
                ItemPhrasesForm.Controls.PhCodeETB
            };
        }

        #endregion Constructor


        #region ItemEvents

        [LogAfterAspect]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // "Load" holds a count of matrix loads to suppress; a missing or non-numeric
                    // value lands in the inner catch and the event bubbles normally.
                    var loadValue = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    // With a count of 2, the next two matrix loads are cancelled and the count
                    // drops to 1 and then 0; after that, loads go through.
                    if (loadValue > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (loadValue - 1).ToString();
                    }
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogAfterAspect]
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only the group code link button is handled; every other item press bubbles
                // unchanged.
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    var form=itemEvent.CurrentForm;
                    // The group code is read from the current form before the menu is activated,
                    // because activating it changes which form ActiveForm returns.
                    IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oInvenioItemPhrase) as IItemPhrase;
                    (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    string groupCode = itemPhrase.U_GrpCode;
                    // The menu opens the target form, which then becomes the active form read on
                    // the next line.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();

                    SAPbouiCOM.Form uodForm = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode is set before the code is written, so pressing item "1" runs a
                    // search for that group code.
                    uodForm.Mode = SAPbouiCOM.BoFormMode.fm_FIND_MODE;
                    (uodForm.Items.Item("oprCodBox").Specific as SAPbouiCOM.EditText).Value = groupCode;
                    uodForm.Items.Item("1").Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    // Cancelling bubbling stops the default handling of the link press, since
                    // navigation was done here.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogAfterAspect]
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

        [LogAfterAspect]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reloads only when the value really changed and the item is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged)
                {
                    if (ItemsToValidate.Contains(itemEvent.ItemUID))
                    {
                        Form form = itemEvent.CurrentForm;

                        try
                        {
                            // Freezing stops redraws while the document rewrites the form's
                            // fields; the finally block unfreezes even if loading fails.
                            form.Freeze(true);

                            // Reading from the form and writing straight back, with no change in
                            // between, pushes the document object's view of the data onto the
                            // form.
                            IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oInvenioItemPhrase) as IItemPhrase;
                            (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form); 

                            (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form); 

                        }
                        catch (Exception ex)
                        {
                            // Errors go to the status bar instead of being rethrown, so the
                            // validate event finishes normally.
                            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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


        [LogAfterAspect]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both dimensions are read from the form's XML definition under the working
                    // directory, using the given prefix.
                    int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrases\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                    // A zero in either dimension means no usable size was found, so the fixed 330
                    // by 520 default is used. The same default applies if reading throws.
                    if (height == 0 || width == 0)
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }


                // Re-arms the skip, so the resize that follows a form load does not rescale.
                isFormResizedForInitialization = true;

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogAfterAspect]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Rescales only on after-action events that are not the first one after load or
                // construction.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(form,
                        ItemPhrasesForm.Controls.Rectangle);
                }
                // Cleared on every call, so exactly one resize is skipped. For example, load sets
                // it true, the first resize is skipped and clears it, and the second resize
                // rescales the rectangle.
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [LogAfterAspect]
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
                // SelectedObjects is null when the list closes without a selection, and nothing is
                // changed then.
                if (oCFLEvento.SelectedObjects != null)
                {
                    string sCFL_ID;
                    sCFL_ID = oCFLEvento.ChooseFromListUID;
                    if (sCFL_ID == "CFL_1")
                    {
                        Form form = itemEvent.CurrentForm;

                        try
                        {
                            form.Freeze(true);
                            // Only the first selected row (index 0) is used; any further rows are
                            // ignored.
                            string GroupCode = oCFLEvento.SelectedObjects.GetValue("U_GrpCode", 0);

                            IItemPhrase itemPhrase = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.oInvenioItemPhrase) as IItemPhrase;
                            (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                            // The chosen code replaces the one read from the form, and the whole
                            // document is then written back.
                            itemPhrase.U_GrpCode = GroupCode;
                            (itemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);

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

        #endregion ItemEvents

        #region ItemHandlers

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }


        #endregion ItemHandlers


        [LogAroundAspect(UseTimeStamps = false)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns false for every other form type, so only this form's events reach the
                // overrides above.
                return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
