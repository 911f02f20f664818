/*
 * Handles SAP Business One item events for forms of type "DORBEFEN_ItemPhGrp". HandleEvent filters
 * on that form type, and the overridden ApplicationItemEvent callbacks react to matrix loads,
 * validation, form load and resize. On form load, a RectangleResizer is built from the default
 * size read out of the form's XML. Later resize events use it to resize "oprRect". The
 * isFormResizedForInitialization flag is set at construction and on form load, so the first resize
 * that follows does nothing. When an item named in ItemsToValidate changes, the form is passed
 * through an item phrase group document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    [Log()]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        public ItemPhrasesGroupEventHandler()
        {
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// The "Load" user data source works as a countdown. While it is positive, each matrix load
        /// is cancelled through SetBubbleEvent(false) and the value drops by one, so a value of 2
        /// stops the next two loads. A missing source or a value that won't convert raises an
        /// exception that is caught and ignored, and the load then goes ahead.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var sapForm = itemEvent.CurrentForm;
            try
            {
                int load;
                load = Convert.ToInt32(sapForm.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    SetBubbleEvent(false);
                    sapForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemChanged)
            {
                if (ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops the form repainting while the document reads from it and
                        // writes back to it. The finally block unfreezes the form even if that
                        // fails, and the error message goes to the status bar.
                        form.Freeze(true);

                        // A document is created with an empty key, filled from the form's current
                        // values and then loaded back onto the form.
                        var processProduction = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.OT_DORBEFEN_ItemPhraseGroup) as IItemPhraseGroup;
                        (processProduction as API.Core.UIUDOBean).LoadFromForm(form);
                        (processProduction as API.Core.UIUDOBean).LoadToForm(form);
                    }
                    catch (Exception er)
                    {
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(er.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                    }
                    finally
                    {
                        form.Freeze(false);
                    }
                }
            }
        }

        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var defaultHeigth = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                var defaultWidth = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + "\\UI\\Forms\\Custom\\ItemPhrasesGroup\\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                // A height or width of zero counts as missing and is replaced by the 330 by 520
                // default, passed as height then width. The same default is used if reading the
                // XML throws.
                if (defaultHeigth == 0 || defaultWidth == 0)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    rectangleResizer = new RectangleResizer(defaultHeigth, defaultWidth);
                }
            }
            catch (Exception)
            {
                rectangleResizer = new RectangleResizer(330, 520);
            }
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Only after-action events resize. The flag is cleared on every call, so only the
            // first resize after construction or form load is skipped.
            if (!itemEvent.BeforeAction)
            {
                if (!isFormResizedForInitialization)
                {
                    var form = itemEvent.CurrentForm;
                    rectangleResizer.Resize(form, "oprRect");
                }
            }

            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            bool result;
            // True only for the item phrase group form type, so the handler ignores every other
            // form.
            result = itemEvent.FormTypeEx == "DORBEFEN_ItemPhGrp";
            return result;
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
