/*
 * Handles SAP Business One UI events for forms of type "DORBEFEN_OIPhra". HandleEvent filters
 * events by that form type, and the overrides react to matrix loads, button presses, validation,
 * choose-from-list picks and resizing. Phrase code edits and choose-from-list picks are applied by
 * loading an item phrase document from the form, changing it if needed, and writing it back while
 * the form is frozen. The group code link opens another form in find mode and searches it for the
 * current group code. A flag set in the constructor and on form load makes the first resize after
 * loading skip the rectangle resize.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Extensions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.UI.Forms.Custom.ItemPhrases;
using System.Collections.Generic;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    [Log]
    internal class itemPhrasesEventHandler : ApplicationItemEvent
    {
        public itemPhrasesEventHandler()
        {
            // Starting true means the first resize event this handler sees is skipped and clears
            // the flag.
            isFormResizedForInitialization = true;

            // Only these item UIDs trigger the document round trip in OnValidateAfter.
            ItemsToValidate = new List<string>
            {
                ItemPhrasesForm.Controls.PhCodeETB
            };
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var activeForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // The "Load" user data source acts as a countdown of matrix loads to cancel;
                    // if it is missing or not numeric, the exception is swallowed and the load
                    // proceeds.
                    int load = Convert.ToInt32(activeForm.DataSources.UserDataSources.Item("Load").Value);

                    if (load > 0)
                    {
                        // Worked example: with Load at "2", the next two matrix loads are
                        // cancelled and the value drops to "1" and then "0", so the third load
                        // goes through.
                        SetBubbleEvent(false);
                        activeForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                { }
            }
            catch (Exception)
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
                    var form = itemEvent.CurrentForm;
                    // The document is filled from the form so U_GrpCode reflects the group code
                    // currently shown.
                    var UDO = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptPhrase) as CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;
                    (UDO as UIUDOBean).LoadFromForm(form);
                    string codeToUse = UDO.U_GrpCode;
                    // The form opened by this menu becomes the active form, which the next line
                    // picks up.
                    ConnectionHolder.Application.Menus.Item("DORBEFEN_36").Activate();
                    var f = ConnectionHolder.Application.Forms.ActiveForm;
                    // Find mode must be set before the code is entered so that the value acts as a
                    // search criterion.
                    f.Mode = BoFormMode.fm_FIND_MODE;

                    (f.Items.Item("oprCodBox").Specific as EditText).Value = codeToUse;

                    // In find mode, clicking item "1" runs the search for the code just entered.
                    f.Items.Item("1").Click();

                    // Stops the default press handling because the link's navigation has already
                    // been done here.
                    SetBubbleEvent(false);
                }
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

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only when the value actually changed, and only for items listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);

                        // Loading the form into the document and writing it straight back makes
                        // the form show the document's view of the entered values.
                        var UDO = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptPhrase) as CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase;
                        (UDO as UIUDOBean).LoadFromForm(form);
                        (UDO as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception e)
                    {
                        // Failures are reported on the status bar instead of being thrown, so a
                        // bad entry does not break the event chain.
                        ConnectionHolder.Application.StatusBar.SetText(e.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        // Runs even after an error, so the form is never left frozen.
                        form.Freeze(false);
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
                    // Height and width are read from the form's XML definition under the current
                    // working directory.
                    var defaultHeight = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\" + "DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");
                    var defaultWidth = CylaLia.ProcessForce.UI.Events.Helpers.RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrases\" + "DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_OIPhra_");

                    // A zero dimension, or any exception while reading, falls back to a fixed
                    // height of 330 and width of 520.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new Helpers.RectangleResizer(330, 520);
                    else
                        rectangleResizer = new Helpers.RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new Helpers.RectangleResizer(330, 520);
                }

                // Re-arms the skip so the resize event that follows loading does not reshape the
                // rectangle.
                isFormResizedForInitialization = true;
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
                // Resizes the rectangle only after the action, and only when the skip flag is not
                // set.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;

                    rectangleResizer.Resize(form, new[] { ItemPhrasesForm.Controls.Rectangle });
                }
                // Cleared on every call, so only the first resize after arming is skipped.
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
                var CFLEvent = itemEvent.CFL_Event;
                // Returns when no selection is delivered, for example when the list is closed
                // without picking a row.
                if (CFLEvent.SelectedObjects == null) return;

                if (CFLEvent.ChooseFromListUID == "CFL_1")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);

                        // Only the first selected row's U_GrpCode is used; the rest of the
                        // document keeps the form's current values.
                        string codeToLoad = CFLEvent.SelectedObjects.GetValue("U_GrpCode", 0);
                        CylaLia.ProcessForce.API.Documents.ItemPhrase.IItemPhrase grpUDO = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ptPhrase);
                        (grpUDO as UIUDOBean).LoadFromForm(form);
                        grpUDO.U_GrpCode = codeToLoad;
                        (grpUDO as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        // Unlike OnValidateAfter, errors here propagate, but the form is still
                        // unfrozen first.
                        form.Freeze(false);
                    }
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

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Claims the event only when the form type matches the one named in the
                // EnableEvent attribute.
                return itemEvent.FormTypeEx == "DORBEFEN_OIPhra";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
