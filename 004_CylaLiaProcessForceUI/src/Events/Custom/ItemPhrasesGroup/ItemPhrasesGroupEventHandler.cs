/*
 * Handles SAP Business One item events for the item phrases group form, and HandleEvent limits it
 * to that form type. Matrix loads are cancelled while a "Load" counter in the form's user data
 * sources is positive, and each cancelled load lowers the counter by one. When a changed item
 * listed in ItemsToValidate is validated, the form's data goes into an item phrase group document
 * and back onto the form. Form load sets up a RectangleResizer, and each resize after the first
 * one reshapes the "oprRect" item.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The flag starts true so that the first resize event is skipped. ItemsToValidate starts
        /// empty, so validation reloads run only for item IDs added to it.
        /// </summary>
        public ItemPhrasesGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                try
                {
                    // For example, a value of "2" cancels the next two matrix loads and lets the
                    // third go through. If the data source can't be read or parsed, the catch
                    // below swallows the error and the load proceeds.
                    int LoadCounter = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (LoadCounter > 0)
                    {
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (LoadCounter - 1).ToString();
                    }
                }
                catch { }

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
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the document copies data from the form and
                        // writes it back. The finally block unfreezes the form even when loading
                        // fails.
                        form.Freeze(true);
                        IItemPhraseGroup Doc = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroup) as IItemPhraseGroup;
                        (Doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                        (Doc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown on the status bar instead of being thrown, so the
                        // validate event itself completes.
                        ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally { form.Freeze(false); }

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
                    // Both dimensions are read from the form's XML definition under the working
                    // directory, using the form-type prefix.
                    int Height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    int Width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    // If either dimension is zero, or reading throws, the resizer falls back to a
                    // height of 330 and a width of 520.
                    if (Height == 0 || Width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(Height, Width);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag again makes OnFormResizeAfter skip the resize that follows this
                // load.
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
                // Only after-action events are handled, and not the first resize after load. The
                // flag is cleared below either way, so every later resize reshapes "oprRect".
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, new string[] { "oprRect" });
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        { }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Restricts this handler to forms of type DORBEFEN_ItemPhGrp.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
        }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            { }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
