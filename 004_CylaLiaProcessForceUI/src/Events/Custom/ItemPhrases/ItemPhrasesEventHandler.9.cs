/*
 * Handles SAP Business One item events for the item phrase form and keeps its header in step with
 * an item phrase document. Validate and choose-from-list events read the form into a new document,
 * change it if needed, and write it back. A link press opens the group code form and runs a find
 * for the current group code. A "Load" counter on the form suppresses matrix loads, and the resize
 * flag and rectangleResizer set in OnFormLoadAfter are used by OnFormResizeAfter, so form load
 * must come before resizing.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Connection;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {

            // Starts true so the first resize event after construction is skipped;
            // OnFormResizeAfter clears it.
            isFormResizedForInitialization = true;
            // Only the phrase code edit box triggers the form refresh in OnValidateAfter.
            ItemsToValidate = new System.Collections.Generic.List<string>() { ItemPhrasesForm.Controls.PhCodeETB };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source works as a countdown: a value of "2" cancels the
                // next two matrix loads, storing "1" and then "0". A missing source or a
                // non-numeric value throws, is swallowed, and the load goes ahead.
                int loadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loadCounter > 0)
                {
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loadCounter - 1).ToString();
                }
            }
            catch (Exception)
            {
            }
        }
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                Form form = itemEvent.CurrentForm;
                // The document is filled from the form only to read the current group code.
                var itemPhraseDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                ((itemPhraseDocument as UIUDOBean)).LoadFromForm(form);

                var linkGrpCode = itemPhraseDocument.U_GrpCode;
                // Activating the menu makes the group code form the active form, which is then put
                // in find mode with the code in its search box; clicking item "1" runs the find.
                CylaLia.Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                Form grpCodForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                grpCodForm.Mode = BoFormMode.fm_FIND_MODE;
                ((EditText)grpCodForm.Items.Item("oprCodBox").Specific).Value = linkGrpCode;
                grpCodForm.Items.Item("1").Click();

                // Cancels the default handling of the link press.
                SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {

            SwitchPanel(ref itemEvent);

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Acts only when the value really changed in a listed item.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops repaints while the form is rewritten; finally unfreezes it
                    // even when the refresh fails and the error goes to the status bar.
                    form.Freeze(true);

                    // Reading the form into the document and writing it straight back refreshes
                    // the form from the document's state.
                    var itemPhraseDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPhrase) as IItemPhrase;
                    ((itemPhraseDocument as UIUDOBean)).LoadFromForm(form);
                    ((itemPhraseDocument as UIUDOBean)).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The default size comes from the form's XML under the working directory; a zero
                // height or width, or any exception, falls back to 330 by 520.
                var defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", @"DORBEFEN_OIPhra_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", @"DORBEFEN_OIPhra_");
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


            // Makes the resize that follows loading skip the resizer.
            isFormResizedForInitialization = true;
            
        }
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after-action phase and only when the skip flag is clear.
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {

                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form,ItemPhrasesForm.Controls.Rectangle);
                }

            }

            // Cleared on every call, so only one resize event is skipped per load.
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            string val;
            // With no selection the form is left unchanged.
            if (((oCFLEvento.SelectedObjects == null)))
            {
                return;
            }
            if ((oCFLEvento.ChooseFromListUID == "CFL_1"))
            {
                SAPbouiCOM.Form oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);

                    // Only the first selected row's U_GrpCode is used.
                    val = oCFLEvento.SelectedObjects.GetValue("U_GrpCode", 0);
                    IItemPhrase itemPhraseDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.otItemPhrase);
                    ((itemPhraseDocument as UIUDOBean)).LoadFromForm(oForm);
                    // Only the group code is replaced; other values read from the form are written
                    // back as they were.
                    itemPhraseDocument.U_GrpCode = val;
                    ((itemPhraseDocument as UIUDOBean)).LoadToForm(oForm);
                }

                finally
                {
                    oForm.Freeze(false);
                }
            }
        }
        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Claims only events whose form type matches the one in the attribute.
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
