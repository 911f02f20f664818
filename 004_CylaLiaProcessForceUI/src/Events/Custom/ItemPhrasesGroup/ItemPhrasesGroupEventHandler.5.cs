/*
 * Handles SAP Business One item events for forms whose type is DORBEFEN_ItemPhGrp, the only type
 * HandleEvent accepts. Matrix loads are cancelled while the form's "Load" user data source holds a
 * positive count, and the count drops by one each time. When a watched item changes and validates,
 * the form's data is read into an item phrase group document and written back while the form is
 * frozen. Form load builds a resizer from the default size in the form's XML definition. Later
 * resize events apply it to "oprRect", sharing a flag that skips the first resize after
 * construction or load.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Functionalities;
using CylaLia.ProcessForce.UI.Helpers;
using CylaLia.ProcessForce.UI.PFView.Views;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {



        /// <summary>
        /// Starting with the flag set means the first resize event after construction is not passed
        /// to the resizer.
        /// </summary>
        public ItemPhrasesGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                int load;
                try
                {
                    // "Load" works as a countdown. With "2", the first matrix load is cancelled
                    // and the value becomes "1", the second is cancelled and it becomes "0", and
                    // the third goes ahead. A missing or non-numeric value is swallowed, so the
                    // load proceeds.
                    load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (load > 0)
                    {
                        // Setting the bubble event to false cancels the pending matrix load.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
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
        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.Form form;
                // Only runs when the value actually changed and the item's UID is listed in
                // ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form repainting while it is reloaded, and the finally
                        // block unfreezes it even when the reload fails.
                        form.Freeze(true);
                        // A new empty document reads the form's current values with LoadFromForm,
                        // then writes them back with LoadToForm, so the form shows the document's
                        // view of the data.
                        var document = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemPhraseGroups) as IItemPhraseGroup;
                        (document as UIUDOBean).LoadFromForm(form);
                        (document as UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception ex)
                    {
                        // Reload errors appear as a short error message in the status bar instead
                        // of being thrown, so the validate event still completes.
                        CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message,
                                                                                                BoMessageTime.bmt_Short,
                                                                                                BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Default dimensions come from the form definition XML under the current
                    // working directory, looked up with the "DORBEFEN_ItemPhGrp_" prefix.
                    int defaultHeight =
                        RectangleResizer.GetDefaultHeight(
                                                          Environment.CurrentDirectory +
                                                          @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml",
                                                          "DORBEFEN_ItemPhGrp_");
                    int defaultWidth =
                        RectangleResizer.GetDefaultWidth(
                                                         Environment.CurrentDirectory +
                                                         @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml",
                                                         "DORBEFEN_ItemPhGrp_");
                    // If either dimension reads as zero, the fixed size of 330 high by 520 wide is
                    // used, the same as when reading the XML throws.
                    if (defaultHeight == 0 || defaultWidth == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(defaultHeight, defaultWidth);
                }
                catch (Exception)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                // Setting the flag again means the first resize event after this load is skipped.
                isFormResizedForInitialization = true;
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only after-action resize events resize, and only once the flag is clear. The
                // flag is cleared every time, so after a load the first resize is skipped and the
                // second resizes "oprRect".
                if (!itemEvent.BeforeAction && isFormResizedForInitialization == false)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "oprRect");
                }
                isFormResizedForInitialization = false;
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Handles the given event
        /// </summary>
        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Only events from forms of type DORBEFEN_ItemPhGrp are handled here.
                return itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogEveryOverrideOfTheBaseMethods(AttributeExclude = true)]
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
