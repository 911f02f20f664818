/*
 * Handles SAP Business One UI item events for the item-phrase UDO form, and HandleEvent limits it
 * to forms of that type. Validation and choose-from-list events load an item-phrase document from
 * the form, optionally change it, and write it back so the form shows the document's values. A
 * link button opens another form in find mode with the group code and runs the search. Form load
 * builds a RectangleResizer that later resize events use, and a shared flag skips the first resize
 * after construction or load.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent(ItemPhrasesForm.UDOId)]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so the first resize event does nothing. ItemsToValidate lists the
        /// controls whose changes OnValidateAfter reacts to.
        /// </summary>
        public itemPhrasesEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { ItemPhrasesForm.Controls.PhCodeETB };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The "Load" user data source works as a counter of matrix loads to block. A
                    // value of 2 cancels the next two loads and then stops at 0. A missing source
                    // or a value that is not a number lands in the inner catch, and the load goes
                    // ahead.
                    var prv = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);
                    if (prv > 0)
                    {
                        // Cancels this matrix load before it runs.
                        SetBubbleEvent(false);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = (prv - 1).ToString();
                    }
                }
                catch { }

            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID.Equals("grpCodLnk"))
                {

                    Form form = itemEvent.CurrentForm;
                    // Reads the form into a fresh item-phrase document, which gives the group code
                    // to carry over.
                    var target = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OIPhra) as IItemPhrase);
                    (target as API.Core.UIUDOBean).LoadFromForm(form);
                    var sourceGroup = target.U_GrpCode;
                    // The code relies on this menu opening and activating the target form, because
                    // the next line takes the active form as that target.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    var targetForm = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode has to be set before the value goes in, so that pressing item "1"
                    // runs a search for that group code.
                    targetForm.Mode = BoFormMode.fm_FIND_MODE;
                    (targetForm.Items.Item("oprCodBox").Specific as EditText).Value = sourceGroup;
                    (targetForm.Items.Item("1") as IItem).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                    // Cancels the link button's default action once the target form has been
                    // opened.
                    SetBubbleEvent(false);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Reacts only when the value really changed and the item is in ItemsToValidate,
                // which is just the phrase-code edit box.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Loading from the form and then back to it makes the form show the values
                        // the document holds. Any error goes to the status bar instead of being
                        // thrown, and the finally block unfreezes the form in every case.
                        var itemPhrase = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OIPhra) as IItemPhrase);
                        (itemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                        (itemPhrase as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default height and width come from the form's XML layout and its UDOId
                    // prefix. If either is 0, or reading throws, the fallback is a height of 330
                    // and a width of 520.
                    var minHeight = RectangleResizer.GetDefaultHeight($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", $@"{ItemPhrasesForm.UDOId}_");
                    var minWidth = RectangleResizer.GetDefaultWidth($@"{Environment.CurrentDirectory}\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", $@"{ItemPhrasesForm.UDOId}_");

                    if (minHeight == 0 || minWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(minHeight, minWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Makes the resize event raised during loading skip the layout.
                isFormResizedForInitialization = true;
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
                // Resizes the rectangle only on the after-action and when no skip is pending. The
                // flag is cleared on every call, so only one event is skipped.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { ItemPhrasesForm.Controls.Rectangle });
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl = itemEvent.CFL_Event;
                // SelectedObjects is null when the user closes the list without choosing, so
                // nothing changes.
                if (cfl.SelectedObjects == null)
                    return;
                string id = cfl.ChooseFromListUID;
                if (id == "CFL_1")
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        // Takes U_GrpCode from the first selected row only, puts it on a document
                        // read from the form, and writes it back.
                        var code = (cfl.SelectedObjects.GetValue("U_GrpCode", 0) as string);
                        var itemPhrase = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.OIPhra) as IItemPhrase);
                        (itemPhrase as API.Core.UIUDOBean).LoadFromForm(form);
                        itemPhrase.U_GrpCode = code;
                        (itemPhrase as API.Core.UIUDOBean).LoadToForm(form);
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

        void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for forms whose FormTypeEx equals the item-phrase UDO id.
                return itemEvent.FormTypeEx == ItemPhrasesForm.UDOId;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
