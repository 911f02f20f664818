/*
 * Handles SAP Business One item events for the item phrases form. It fills an item phrase bean
 * from the form and writes it back, so that editing the phrase code or choosing a group code
 * refreshes the form. A flag set in the constructor and on form load makes the first resize event
 * skip resizing. Later resize events use a RectangleResizer that is built on load, from the XML
 * layout or from a 330 by 520 fallback. A numeric "Load" user data source counts down matrix loads
 * that are to be cancelled.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;

using BoForm = CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases.ItemPhrasesForm;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{

    [EnableEvent(BoForm.TypeEx)]
    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            isFormResizedForInitialization = true;
            // Only a change to the phrase code triggers the reload in OnValidateAfter. Other
            // edited items are ignored.
            ItemsToValidate = new List<string>() { BoForm.Controls.PhCodeETB };
        }
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The counter is read from whichever form is active, not from the form named by
                // FormUID.
                var FORM = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The counter is decremented once per cancelled load. For example, "2" blocks
                    // two matrix loads (2→1→0) and lets the third proceed. If the value is missing
                    // or not numeric, the empty catch swallows the error and the load goes ahead.
                    var loadMatrix = Convert.ToInt32(FORM.DataSources.UserDataSources.Item("Load").Value);

                    if (loadMatrix > 0)
                    {
                        // Cancels this matrix load.
                        this.SetBubbleEvent(false);
                        FORM.DataSources.UserDataSources.Item("Load").Value = (loadMatrix - 1).ToString();
                    }

                }
                catch
                {
                }
            }

            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// The group code link opens the phrase group form through menu "DORBEFEN_36", switches it to
        /// find mode, fills "oprCodBox" with the current group code and presses item "1" to run the
        /// search.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {
                    Form FORM = itemEvent.CurrentForm;
                    // The bean is created with an empty key and filled from the current form only
                    // to read its group code.
                    var phMasterDataBeans = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase;
                    (phMasterDataBeans as UIUDOBean).LoadFromForm(FORM);
                    var grpCode = phMasterDataBeans.U_GrpCode;
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    Form formCodeGroup = ConnectionHolder.Application.Forms.ActiveForm;
                    formCodeGroup.Mode = BoFormMode.fm_FIND_MODE;
                    (formCodeGroup.Items.Item("oprCodBox").Specific as EditText).Value = grpCode;

                    (formCodeGroup.Items.Item("1") as IItem).Click(BoCellClickType.ct_Regular);
                    // Stops the link press from being processed further on the item phrases form.
                    // Presses on other items pass through unchanged.
                    this.SetBubbleEvent(false);
                    return;
                }
            }
            catch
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
            catch
            {
                throw;
            }

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {

            try
            {
                // ItemChanged restricts this to real edits, so tabbing through the field without
                // changing it does nothing.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var FORM = itemEvent.CurrentForm;

                    try
                    {
                        // The form is frozen while it is read into the bean and written back from
                        // it. Errors go to the status bar instead of propagating, and the finally
                        // block unfreezes the form even after a failure.
                        FORM.Freeze(true);
                        var phMasterDataBeans = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases) as IItemPhrase;
                        (phMasterDataBeans as UIUDOBean).LoadFromForm(FORM);
                        (phMasterDataBeans as UIUDOBean).LoadToForm(FORM);
                    }
                    catch (Exception eR)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(eR.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        FORM.Freeze(false);
                    }

                }
            }
            catch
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
                    // Default frame size is read from the form's XML layout under the current
                    // directory, keyed by the "DORBEFEN_OIPhra_" prefix.
                    var height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    var width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                    // A zero in either dimension is treated as a missing layout. The fallback
                    // passes height 330 and width 520, matching the (height, width) argument order
                    // used below.
                    if ((height == 0 || width == 0))
                    {
                        rectangleResizer = new RectangleResizer(330, 520);
                    }
                    else
                    {
                        rectangleResizer = new RectangleResizer(height, width);
                    }

                }
                catch (System.Exception)
                {
                    // Any failure while reading the layout file gives the same fallback size.
                    rectangleResizer = new RectangleResizer(330, 520);

                }

                // Re-arms the skip so the resize event raised while the form opens leaves the
                // layout alone.
                isFormResizedForInitialization = true;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizes only in the after-action phase and only when the skip flag is clear. The
                // flag is cleared on every resize event. For example, after load the first resize
                // is skipped, and the next user resize adjusts the Rectangle control.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var FORM = itemEvent.CurrentForm;
                    rectangleResizer.Resize(FORM, BoForm.Controls.Rectangle);
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // SelectedObjects is null when the user closes the list without choosing, so
                // nothing changes.
                if (itemEvent.CFL_Event.SelectedObjects != null)
                {
                    switch (itemEvent.CFL_Event.ChooseFromListUID)
                    {
                        case "CFL_1":
                            {
                                Form FORM = itemEvent.CurrentForm;
                                try
                                {
                                    FORM.Freeze(true);

                                    // Only the first selected row's U_GrpCode is used.
                                    string grpCode = itemEvent.CFL_Event.SelectedObjects.GetValue("U_GrpCode", 0);
                                    IItemPhrase phMasterDataBeans = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhrases);

                                    (phMasterDataBeans as UIUDOBean).LoadFromForm(FORM);
                                    // The chosen group code is assigned after the form is loaded
                                    // into the bean, so it overrides the group code the form held.
                                    phMasterDataBeans.U_GrpCode = grpCode;
                                    (phMasterDataBeans as UIUDOBean).LoadToForm(FORM);
                                }
                                finally
                                {
                                    FORM.Freeze(false);
                                }


                                break;
                            }
                        default:

                            break;
                    }

                }
            }
            catch
            {
                throw;
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {

        }
        
        /// <summary>
        /// Gives a second filter beside the EnableEvent attribute. Events from any other form type
        /// are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == BoForm.TypeEx;
        }
        
    }
}
