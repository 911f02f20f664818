/*
 * Handles UI events for the item phrase form, which the form type check in HandleEvent enforces.
 * Most handlers build an item phrase bean from the factory, load it from the form, change it if
 * needed and write it back, with the form frozen during that work. The group code link opens
 * another form in find mode and searches it for the same code. A shared flag and a resizer object,
 * both set up on form load, decide when the Rectangle control is resized.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using static CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases.ItemPhrasesForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Starts with the flag set so the first resize event is skipped, and limits change
        /// validation to the phrase code field.
        /// </summary>
        public itemPhrasesEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>() { Controls.PhCodeETB };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // The "Load" user data source holds a counter of matrix loads to suppress. For
                // example, a value of 2 cancels the next two loads and leaves 0. If the source is
                // missing or its value is not numeric, the exception is swallowed and the load
                // goes ahead.
                int num = Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
                if (num > 0)
                {
                    SetBubbleEvent(false);
                    oForm.DataSources.UserDataSources.Item("Load").Value = (num - 1).ToString();
                }
            }
            catch { }
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // Only the group code link is handled here; other pressed items pass through
            // unchanged.
            if (itemEvent.ItemUID.Equals("grpCodLnk"))
            {
                var oForm = itemEvent.CurrentForm;
                IItemPhrase hecetta = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase);
                (hecetta as API.Core.UIUDOBean).LoadFromForm(oForm);
                string code = hecetta.U_GrpCode;

                // The target form is opened through its menu and taken as the active form. Find
                // mode must be set before the code is written and "1" is clicked, so that the
                // click runs a search.
                ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                Form searchForm = ConnectionHolder.Application.Forms.ActiveForm;
                searchForm.Mode = BoFormMode.fm_FIND_MODE;

                ((searchForm.Items.Item("oprCodBox").Specific) as SAPbouiCOM.EditText).Value = code;
                searchForm.Items.Item("1").Click();
                // Stops the event from bubbling so the link's own action does not also run.
                SetBubbleEvent(false);
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs only when the value actually changed in a listed item, that is the phrase code
            // field.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var oForm = itemEvent.CurrentForm;

                try
                {
                    oForm.Freeze(true);
                    // Round-trips the form through the bean: read every field, then write them all
                    // back, so whatever the bean sets during loading reaches the form.
                    IItemPhrase hecetta = (UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase);
                    (hecetta as API.Core.UIUDOBean).LoadFromForm(oForm);
                    (hecetta as API.Core.UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                }
                finally
                {
                    // Unfreezes even after an error, so the form never stays frozen.
                    oForm.Freeze(false);
                }
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var h = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                var w = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                // A zero height or width, or any exception while reading the form XML, falls back
                // to the fixed 330 by 520 size.
                if (h == 0 || w == 0)
                {
                    rectangleResizer = new RectangleResizer(0330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(h, w);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(0330, 520);
            }

            // Makes the resize event that follows loading a no-op.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if ((!itemEvent.BeforeAction) && !isFormResizedForInitialization)
            {
                Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, Controls.Rectangle);
            }
            // The flag is cleared on every call, so only one resize after load or construction is
            // skipped; all later resizes rescale the Rectangle control.
            isFormResizedForInitialization = false;
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var cfl_event = itemEvent.CFL_Event;
                // Returns when nothing was selected.
                if (cfl_event.SelectedObjects == null) { return; }
                string cfl_uid = cfl_event.ChooseFromListUID;
                switch (cfl_uid)
                {
                    case "CFL_1":
                        Form oForm = itemEvent.CurrentForm;
                        try
                        {
                            oForm.Freeze(true);
                            // Takes only the first selected row's group code.
                            string codeString = cfl_event.SelectedObjects.GetValue("U_GrpCode", 0);
                            var hecetta = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.DORBEFEN_OIPhra) as API.Documents.ItemPhrase.IItemPhrase;
                            ((hecetta as API.Core.UIUDOBean).LoadFromForm(oForm));
                            // The code is set after the bean has been loaded from the form, so the
                            // other field values survive when the bean is written back.
                            hecetta.U_GrpCode = codeString;
                            ((hecetta as API.Core.UIUDOBean).LoadToForm(oForm));
                        }
                        finally { oForm.Freeze(false); }
                        break;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            // Restricts this handler to forms of type DORBEFEN_OIPhra.
            return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
        }
    }
}
