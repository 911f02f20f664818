/*
 * Handles SAP Business One UI events for forms whose FormTypeEx is DORBEFEN_ItemTxtGrp, which
 * HandleEvent checks. On form load it builds a RectangleResizer from default dimensions read from
 * the form XML, and later after-action resizes rescale the form through it. A shared flag makes
 * the resize straight after initialization skip rescaling. A "Load" user data source counts matrix
 * loads to cancel, and changed items listed in ItemsToValidate trigger a round trip of the form
 * data through an item text group document.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Events.Helpers;
using PostSharp.Patterns.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// Item Text Group Event Handler
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemTextGroupEventHandler()
        {
            // Starting true makes the first resize event skip rescaling; OnFormResizeAfter clears
            // it.
            isFormResizedForInitialization = true;
            ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                // If the "Load" source is absent or not an integer, the empty catch lets the
                // matrix load proceed.
                int load = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (load > 0)
                {
                    // Example: "Load" = "2" cancels this load and stores "1", the next load is
                    // cancelled and stores "0", and the third runs.
                    SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                }
            }
            catch
            {
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            SwitchPanel(ref itemEvent);
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // ItemChanged restricts the round trip to values the user actually edited.
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops redraws while the document reads and rewrites the form; the
                    // finally block unfreezes even on error.
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ItemTextGroup) as CylaLia.ProcessForce.API.Documents.ItemTextGroup.IItemTextGroup;
                    ((object)itemTextGroup as API.Core.UIUDOBean).LoadFromForm(form);
                    ((object)itemTextGroup as API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // Errors are shown briefly on the status bar instead of propagating.
                    ConnectionHolder.Application.StatusBar.SetText(ex.Message,SAPbouiCOM.BoMessageTime.bmt_Short, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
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
                int defaultHeight = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                int defaultWidth = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemTextGroup\DORBEFEN_ItemTextGroupForm.xml", "DORBEFEN_ItemTxtGrp_");
                // A zero dimension counts as not found, so the 330 by 520 fallback is used, as it
                // is on any exception.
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
            // Set so the resize that follows loading does not rescale the freshly built form.
            isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            if (!itemEvent.BeforeAction && !isFormResizedForInitialization)
            {
                SAPbouiCOM.Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form);
            }
            // Cleared on every call, so only the first resize after initialization is skipped.
            isFormResizedForInitialization = false;
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ItemTxtGrp";
        }
    }
}
