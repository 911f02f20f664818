/*
 * Handles item events on task forms: it checks the estimated duration text box before validation,
 * fills in a default language after validation, and recomputes checkpoint matrix column access
 * when a type combo changes. Each handler freezes the form, creates a PMTask document, fills it
 * from the form with LoadFromForm, edits it, and writes it back with LoadToForm. A finally block
 * then unfreezes the form and releases the COM objects it used. HandleEvent decides which forms
 * these handlers act on.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Task;
using System;
using System.Linq;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.Application;
    using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.ChecklistListItem;
    using static SAPbouiCOM.BoEventTypes;
    using static SAPbouiCOM.BoFormItemTypes;

    [EnableEvent("DORBEFEN_Task")]
    class TaskEventHandler : ApplicationItemEvent
    {
        #region Events

        /// <summary>
        /// Acts only when the EstDurTbx value has changed; other items pass through without any
        /// work.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemChanged)
                {
                    var ItemUID = itemEvent.ItemUID;
                    if (ItemUID == "EstDurTbx")
                    {
                        var currentForm = itemEvent.CurrentForm;
                        // Freezing stops repainting while the form is read and rewritten; the
                        // finally block unfreezes it on every path, including the early return and
                        // exceptions.
                        currentForm.Freeze(true);
                        var items = currentForm.Items;
                        var item = items.Item(itemEvent.ItemUID);
                        var textBox = item.Specific as SAPbouiCOM.EditText;
                        try
                        {
                            TimeSpan? estDur = null;
                            // ConvertStringAsTimeSpan returns true and sets estDur when the text
                            // parses; otherwise estDur stays null and the reset below runs.
                            if (MaintenanceOrderTools.ConvertStringAsTimeSpan(textBox.Value, ref estDur))
                            {
                                // The task only carries the form's current values: it is filled
                                // from the form, gets the parsed duration, and is written straight
                                // back.
                                ITask task = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PMTask);

                                (task as UIUDOBean).LoadFromForm(currentForm);
                                task.U_EstimatedDuration = estDur.Value;
                                (task as UIUDOBean).LoadToForm(currentForm);
                                // Returning here still runs the finally block, so the form is
                                // unfrozen and the COM references are released.
                                return;
                            }
                            // When the text does not parse, for example "abc", the box is reset to
                            // 0:00:00 and SetBubbleEvent(false) cancels the validation.
                            textBox.Value = "0:00:00";
                            base.SetBubbleEvent(false);
                        }
                        finally
                        {
                            // The editor, item and item collection are released before the form is
                            // unfrozen and released itself.
                            Memory.ReleaseComObject(textBox, item, items);
                            currentForm.Freeze(false);
                            Memory.ReleaseComObject(currentForm);
                        }
                    }
                }

            }
            catch (Exception)
            {
                // Exceptions are rethrown unchanged with their original stack trace.
                throw;
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Runs only for changed items listed in ItemsToValidate.
                if (itemEvent.ItemChanged && ItemsToValidate.Contains(itemEvent.ItemUID))
                {

                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    try
                    {
                        form.Freeze(true);
                        ITask task = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PMTask);
                        (task as UIUDOBean).LoadFromForm(form);
                        // An empty or null language is set to "U" before the task is written back
                        // to the form.
                        if (string.IsNullOrEmpty(task.U_Language))
                            task.U_Language = "U";
                        (task as UIUDOBean).LoadToForm(form);
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(form);

                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // An unchanged selection returns before the form is frozen, so no finally block
                // runs.
                if (!itemEvent.ItemChanged)
                    return;

                var form = itemEvent.CurrentForm;
                try
                {
                    form.Freeze(true);

                    switch (itemEvent.ItemUID)
                    {
                        case "DORBEFEN_TSK1":
                            // Only the Type column of matrix DORBEFEN_TSK1 triggers a reload of
                            // the task and a new computation of the checkpoint list column access.
                            switch (itemEvent.ColUID)
                            {
                                case "Type":
                                    ITask task = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.PMTask);
                                    (task as UIUDOBean).LoadFromForm(form);
                                    TaskForm.SetColumnsAccessOnCheckpointListMatrix(form, task);
                                    break;
                            }
                            break;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Returns true only for forms whose FormTypeEx is DORBEFEN_Task, so the handlers
                // above never see other form types.
                return itemEvent.FormTypeEx == "DORBEFEN_Task";
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
    }
}
