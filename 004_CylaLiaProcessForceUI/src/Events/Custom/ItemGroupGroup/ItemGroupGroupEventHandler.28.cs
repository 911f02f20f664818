/*
 * Handles UI events for forms of type DORBEFEN_ItemGrpGrp. It skips matrix loads while a "Load"
 * counter is above zero, rebuilds the form from the ItemGroupGroup document when a watched item
 * changes, and resizes the "Rect" item when the form is resized. OnFormLoadAfter creates
 * rectangleResizer from default sizes read from the form's XML file. OnFormResizeAfter uses that
 * resizer, so it relies on a load having happened first. The isFormResizedForInitialization flag
 * makes the first resize after construction or load do nothing, and then clears itself.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.DbObjectSource;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Order;
using CylaLia.ProcessForce.API.Documents.Planning;
using CylaLia.ProcessForce.API.Query;
using CylaLia.ProcessForce.API.Query.MasterData;
using CylaLia.ProcessForce.Application;
using CylaLia.ProcessForce.Application.DocumentsLinker;
using CylaLia.ProcessForce.Application.DocumentsLinker.Helpers;
using CylaLia.ProcessForce.Application.Events;
using CylaLia.ProcessForce.Application.Managers.DropMenus;
using CylaLia.ProcessForce.Application.Scheduling.Gantt;
using CylaLia.ProcessForce.Application.WorkInProgress;
using CylaLia.ProcessForce.Application.WorkInstances;
using CylaLia.ProcessForce.CustomForms;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.Forms.Interfaces.Header;
using CylaLia.ProcessForce.Forms.MasterDataInitialization;
using CylaLia.ProcessForce.Query.MasterData;
using CylaLia.ProcessForce.Reporting;
using CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup;
using CylaLia.ProcessForce.UI.Events.Helpers;
using DI = CylaLia.Core.DI;
using SAP = SAPbouiCOM;
using UI = CylaLia.Core.UI;
using Import = CylaLia.ProcessForce.Forms.Import;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemGrpGrp")]
    internal partial class ItemGroupGroupEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public ItemGroupGroupEventHandler()
        {
            // Starts true so that the first resize event is skipped; OnFormResizeAfter sets it
            // back to false.
            this.isFormResizedForInitialization = true;
            // Starts empty, and OnValidateAfter acts only on item UIDs listed here.
            this.ItemsToValidate = new List<string>();
        }

        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            SAP.Form form = itemEvent.CurrentForm;
            try
            {
                // The "Load" value counts how many upcoming matrix loads to skip. For example, "2"
                // skips this load and stores "1", the next load is skipped and stores "0", and
                // later loads go through. A missing data source or a non-numeric value throws, the
                // exception is swallowed, and the load goes ahead.
                int loading = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                if (loading > 0)
                {
                    // Turning off the bubble event cancels this matrix load.
                    base.SetBubbleEvent(false);
                    form.DataSources.UserDataSources.Item("Load").Value = (loading - 1).ToString();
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
            if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
            {
                var form = itemEvent.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing during the reload, and the finally
                    // block unfreezes it even when an error occurs.
                    form.Freeze(true);
                    // An empty document is filled from the form and then written back to it, so
                    // the form shows the document's state after the change. Any error is shown on
                    // the status bar instead of being thrown.
                    var documentDataBean = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ProcessForce.API.Core.ObjectTypes.otItemGroupGroup) as API.Documents.ItemGroupGroup.IItemGroupGroup;
                    ((documentDataBean as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadFromForm(form);
                    ((documentDataBean as CylaLia.ProcessForce.API.Core.UIUDOBean)).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    CylaLia.Core.Connection.ConnectionHolder.Application.StatusBar.SetText(ex.Message, SAP.BoMessageTime.bmt_Short, SAP.BoStatusBarMessageType.smt_Error);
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
                // Default height and width are read from the form XML under the working directory,
                // using the item prefix. If either is zero, or the read throws, the code falls
                // back to 330 by 520.
                int height = RectangleResizer.GetDefaultHeight(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                int width = RectangleResizer.GetDefaultWidth(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemGroupGroup\DORBEFEN_ItemGroupGroupForm.xml", "DORBEFEN_ItemGrpGrp_");
                if (height == 0 || width == 0)
                {
                    this.rectangleResizer = new RectangleResizer(330, 520);
                }
                else
                {
                    this.rectangleResizer = new RectangleResizer(height, width);
                }
            }
            catch (Exception)
            {
                this.rectangleResizer = new RectangleResizer(330, 520);
            }
            // Setting the flag again makes the resize that follows the load skip resizing.
            this.isFormResizedForInitialization = true;
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resizing happens only in the after-action phase when the flag is clear. The flag is
            // cleared either way, so the next resize event does the work.
            if (!itemEvent.BeforeAction && !this.isFormResizedForInitialization)
            {
                SAP.Form form = itemEvent.CurrentForm;
                rectangleResizer.Resize(form, new string[] { "Rect" });
            }
            isFormResizedForInitialization = false;
        }

        public override void OnFormKeyDownAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        private void SwitchPanel(ref PItemEvent itemEvent)
        {
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type DORBEFEN_ItemGrpGrp reach this handler.
            return itemEvent.FormTypeEx == "DORBEFEN_ItemGrpGrp";
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
