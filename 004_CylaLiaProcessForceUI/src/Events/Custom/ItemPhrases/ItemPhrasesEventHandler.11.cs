/*
 * Handles SAP Business One item events for forms of type DORBEFEN_OIPhra, keeping an item-phrase
 * document in step with the form. Form load builds a RectangleResizer from the form's XML
 * definition, and later resize events use it on the rectangle control; a flag skips the first
 * resize after construction or load. Validating the phrase code and picking from CFL_1 both read
 * the document from the form, adjust it and write it back while the form is frozen. The group-code
 * link opens another form through a menu and runs a find on it by group code.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Starts true so the first resize event after construction is ignored by
            // OnFormResizeAfter.
            this.isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>
            {
                ProcessForce.UI.Forms.Custom.ItemPhrases.ItemPhrasesForm.Controls.PhCodeETB
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source works as a countdown. While it is positive, each
                // matrix load is cancelled and the counter drops by one, so a value of 2
                // suppresses the next two loads. A missing source or a non-numeric value throws,
                // the exception is swallowed, and the load goes ahead.
                int Load = System.Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (Load > 0)
                {
                    this.SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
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
                var oForm = itemEvent.CurrentForm;
                // The document is filled from the current form only to read its group code.
                API.Documents.ItemPhrase.IItemPhrase udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase;
                ((object)udo as UIUDOBean).LoadFromForm(oForm);

                string grpCode = udo.U_GrpCode;

                // Activating the menu opens a form that becomes the active form, so the next line
                // gets the new form rather than this one.
                Core.Connection.ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                var form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                form.Mode = BoFormMode.fm_FIND_MODE;
                (form.Items.Item("oprCodBox").Specific as EditText).Value = grpCode;
                // Clicking item "1" in find mode runs the search for the group code written above.
                form.Items.Item("1").Click();
                // Stops the press from reaching the original form's default handling.
                this.SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // SwitchPanel has an empty body, so this call does nothing.
            this.SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Reacts only to a real change of an item in ItemsToValidate, which holds just the
            // phrase code field.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws during the reload; the finally block unfreezes even
                    // after an error.
                    oForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase;
                    ((object)udo as UIUDOBean).LoadFromForm(oForm);
                    ((object)udo as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // Errors go to the status bar instead of being rethrown.
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both sizes are read from the form XML under the current working directory, using
                // the given prefix.
                var defaultHeight = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                //if sth happened or not found setting little by hand
                if (defaultHeight == 0 || defaultWidth == 0)
                    this.rectangleResizer = new RectangleResizer(330, 520);
                else
                    this.rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
            }
            catch (Exception)
            {
                // The same 330 by 520 fallback is used when reading the XML throws.
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Makes the resize that follows form load skip the rectangle resize.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizes only in the after phase and only once the initialization resize has passed.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                var oForm = itemEvent.CurrentForm;
                this.rectangleResizer.Resize(oForm, new string[] { CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases.ItemPhrasesForm.Controls.Rectangle });
            }
            // Cleared on every call, so only the first resize after a reset is skipped.
            this.isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // Nothing was chosen, so the form is left untouched.
            if (cflEvent.SelectedObjects == null)
                return;

            string cflId = cflEvent.ChooseFromListUID;
            if (cflId == "CFL_1")
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    // Only the first selected row's group code is used.
                    string grpCode = cflEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                    API.Documents.ItemPhrase.IItemPhrase udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra);
                    ((object)udo as UIUDOBean).LoadFromForm(oForm);
                    udo.U_GrpCode = grpCode;
                    //fill form
                    ((object)udo as UIUDOBean).LoadToForm(oForm);
                }
                finally
                {
                    // There is no catch here, so an exception still propagates after the form is
                    // unfrozen.
                    oForm.Freeze(false);
                }
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Limits this handler to forms of type DORBEFEN_OIPhra.
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
