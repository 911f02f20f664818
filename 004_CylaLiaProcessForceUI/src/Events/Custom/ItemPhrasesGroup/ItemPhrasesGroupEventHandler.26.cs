/*
 * Handles SAP Business One item events for forms whose FormTypeEx is "DORBEFEN_ItemPhGrp", because
 * HandleEvent filters every event on that type. Form load creates a RectangleResizer from the
 * default size in the form XML, and later resize events use it to resize "oprRect". A "Load" user
 * data source works as a countdown: while it is positive, each matrix-load before-event is
 * cancelled and the count drops by one. After a changed item in ItemsToValidate is validated, the
 * form data is read into an item phrase group document and written back to the form while the form
 * is frozen.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Handlers;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using EventAttribute = CylaLia.Core.UI.Attributes.EnableEventAttribute;
using TAIL = CylaLia.Core.Tracing;
using UDO = CylaLia.ProcessForce.API.Core;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [Log(AttributeExclude = false)]
    [EventAttribute(@"DORBEFEN_ItemPhGrp")]
    [TAIL.Traceable(TAIL.TraceType.UserInterface)]
    internal class ItemPhrasesGroupEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// OnFormLoadAfter sets this flag and every OnFormResizeAfter call clears it, so the first
        /// resize after a load is skipped and later resizes are applied.
        /// </summary>
        private bool isFormResizedForInitialization = true;

        public ItemPhrasesGroupEventHandler()
        {
            // Starts empty, and OnValidateAfter acts only on item UIDs contained in this list.
            ItemsToValidate = new List<string>();
        }

        /// <summary>
        /// Created in OnFormLoadAfter and used by OnFormResizeAfter, so a form load event must come
        /// before a resize is applied.
        /// </summary>
        private RectangleResizer rectangleResizer;

        [MethodExt(flags: CylaLia.Core.Tracing.MethodFlags.DoNotTraceExit)]
        public override void OnMatrixLoadBefore(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // With "Load" at 2, the first event is cancelled and the value becomes 1, the
                    // second is cancelled and it becomes 0, and the third goes through. A missing
                    // data source or a non-numeric value throws into the empty inner catch, and
                    // the event then goes ahead.
                    int Load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (Load > 0)
                    {
                        // Clearing the bubble flag cancels further processing of this matrix-load
                        // before-event.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (Load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [MethodExt(flags: CylaLia.Core.Tracing.MethodFlags.DoNotTraceExitWithReturnValue | CylaLia.Core.Tracing.MethodFlags.DoNotTraceExitWithThrow)]
        public override void OnItemPressedAfter(String FormUID, ref PItemEvent itemEvent)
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

        [MethodExt(flags: CylaLia.Core.Tracing.MethodFlags.DoNotTraceExit)]
        public override void OnValidateAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing stops redraws while the document rewrites the form, and the
                        // finally block unfreezes the form even after an error.
                        form.Freeze(true);

                        // The document is created with an empty first argument and then cast to
                        // UIUDOBean so it can move data to and from the form.
                        IItemPhraseGroup doc = UdoFactoryClass.CreateDocument("", UDO::ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;

                            ((object)doc as UDO::UIUDOBean).LoadFromForm(form);
                            ((object)doc as UDO::UIUDOBean).LoadToForm(form);
                      
                    }
                    catch (Exception ex)
                    {
                        // Errors are shown as a short status-bar error message and are not
                        // rethrown.
                        Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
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

        [MethodExt(flags: CylaLia.Core.Tracing.MethodFlags.DoNotTraceExit)]
        public override void OnFormLoadAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // Both dimensions come from the same form XML and item prefix, resolved under
                    // the current working directory.
                    int height = Helpers.RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");
                    int width = Helpers.RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemPhrasesGroup\DORBEFEN_ItemPhrasesForm.xml", "DORBEFEN_ItemPhGrp_");

                    // If either dimension is 0, the fallback 330 is passed as height and 520 as
                    // width, the same values used when reading the XML throws.
                    if (height == 0 || width == 0)
                        rectangleResizer = new RectangleResizer(330, 520);
                    else
                        rectangleResizer = new RectangleResizer(height, width);
                }
                catch (Exception ex)
                {
                    rectangleResizer = new RectangleResizer(330, 520);
                }
                isFormResizedForInitialization = true;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [MethodExt(flags: CylaLia.Core.Tracing.MethodFlags.DoNotTraceExit)]
        public override void OnFormResizeAfter(String FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Resizing runs only for after-action events that do not directly follow a form
                // load.
                if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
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
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                bool result;
                // The match is exact and case-sensitive against the same form type given in the
                // class attribute.
                result = itemEvent.FormTypeEx == @"DORBEFEN_ItemPhGrp";
                return result;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
