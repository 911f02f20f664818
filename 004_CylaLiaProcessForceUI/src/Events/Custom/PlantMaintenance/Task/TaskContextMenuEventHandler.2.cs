/*
 * Handles menu clicks on task forms. A "Duplicate" click reads the open task and all its checklist
 * rows into one document object. It copies them into a second document bound to a freshly opened
 * task form in add mode. It writes that to the new form and closes the source form. Independently
 * of that branch, each click is also checked against the matrix context-menu manager to add or
 * delete a row. Finally, the current form's COM reference is released.
 */
using SAPbouiCOM;
using System.Runtime.Remoting.Lifetime;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UdoObjects.Definitions.PlantMaintenance;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Task;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task {
    /// <summary>
    /// The handler is bound to the DORBEFEN_Task form type, the same type used for the form the
    /// duplicate opens in.
    /// </summary>
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuEventHandler:ApplicationContextMenuEvent{
        /// <summary>
        /// Left empty, so nothing runs before the menu action. BubbleEvent is passed by value, so
        /// setting it here could not cancel the click anyway.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent) {
        
            
        }

        /// <summary>
        /// Runs after the menu action has completed, using menuEvent.CurrentForm as the source form
        /// for the duplicate and for the row commands.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent) {
            var aForm = menuEvent.CurrentForm;
            try {
                if (menuEvent.MenuUID == "Duplicate") {
                    // Reads every header field and checklist line shown on the source form, so the
                    // copy reflects unsaved edits as well as stored values.
                    ITask aOldTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                    aOldTask.LoadFromForm(aForm);
                    // Opens a second form of the same type; the source form stays open until the
                    // copy has been written.
                    var aForm1 = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
                    try {
                        // Freezing holds back redraws while many fields are set. The finally block
                        // unfreezes the form even if copying throws.
                        aForm1.Freeze(true);

                        // Add mode is set before reading the form, so the new document starts from
                        // the defaults of a blank record.
                        aForm1.Mode=BoFormMode.fm_ADD_MODE;
                        ITask aNewTask = UdoFactoryClass.CreateDocument("", ObjectTypes.Task);
                        // Binds the new document to the new form's empty data first, so the
                        // assignments below overwrite those defaults.
                        aNewTask.LoadFromForm(aForm1);
                        // Code is copied as is, so the duplicate starts with the same code as the
                        // source until the user changes it.
                        aNewTask.Code = aOldTask.Code;
                        aNewTask.U_Class = aOldTask.U_Class;
                        aNewTask.U_Trade = aOldTask.U_Trade;
                        aNewTask.U_Description = aOldTask.U_Description;
                        aNewTask.U_EstimatedDuration = aOldTask.U_EstimatedDuration;
                        aNewTask.U_PeopleRequired = aOldTask.U_PeopleRequired;
                        aNewTask.U_OutOfService = aOldTask.U_OutOfService;
                        aNewTask.U_Language = aOldTask.U_Language;
                        aNewTask.U_PrintWithDocument = aOldTask.U_PrintWithDocument;
                        aNewTask.U_Instructions = aOldTask.U_Instructions;
                        aNewTask.U_Remarks = aOldTask.U_Remarks;
                        // Each old checklist row is written into the last line of the new
                        // collection. When that line is already filled, Add first appends a
                        // fresh line, so the write goes there.
                        foreach (IChecklist aOldChecklist in aOldTask.Checklists) {
                            // The cast is repeated on each pass, but it always refers to the same
                            // collection object.
                            Checklist aNewChecklist = aNewTask.Checklists as Checklist;
                            
                            if (aNewChecklist.IsRowFilled()) {
                                aNewTask.Checklists.Add();
                            }
                            {
                                // Example: the new form has one empty line (Count 1), so the first
                                // old row goes to index 0. For the second row that line is filled,
                                // so Add raises Count to 2 and the row goes to index 1.
                                aNewChecklist.SetCurrentLine(aNewTask.Checklists.Count - 1);
                                aNewChecklist.U_Sequence               = aOldChecklist.U_Sequence;
                                aNewChecklist.U_CheckCode              = aOldChecklist.U_CheckCode;
                                aNewChecklist.U_CheckScope             = aOldChecklist.U_CheckScope;
                                aNewChecklist.U_Type                   = aOldChecklist.U_Type;
                                aNewChecklist.U_RequiredEntry          = aOldChecklist.U_RequiredEntry;
                                aNewChecklist.U_Done                   = aOldChecklist.U_Done;
                                aNewChecklist.U_MeterType              = aOldChecklist.U_MeterType;
                                aNewChecklist.U_Aspect                 = aOldChecklist.U_Aspect;
                                aNewChecklist.U_AspectDescription      = aOldChecklist.U_AspectDescription;
                                aNewChecklist.U_PointType              = aOldChecklist.U_PointType;
                                aNewChecklist.U_PointTypeDescription   = aOldChecklist.U_PointTypeDescription;
                                aNewChecklist.U_Findings               = aOldChecklist.U_Findings;
                                aNewChecklist.U_MICode                 = aOldChecklist.U_MICode;
                                aNewChecklist.U_FollowUp               = aOldChecklist.U_FollowUp;
                                aNewChecklist.U_SourceFollowUp         = aOldChecklist.U_SourceFollowUp;
                                aNewChecklist.U_MemoFollowUp           = aOldChecklist.U_MemoFollowUp;
                                aNewChecklist.U_Remarks                = aOldChecklist.U_Remarks;
                                aNewChecklist.U_TemplateMainOrder      = aOldChecklist.U_TemplateMainOrder;
                                aNewChecklist.U_MainOrderStatus        = aOldChecklist.U_MainOrderStatus;
                                aNewChecklist.U_MainOrderPriority      = aOldChecklist.U_MainOrderPriority;
                                aNewChecklist.U_UpdatedBy              = aOldChecklist.U_UpdatedBy;
                                aNewChecklist.U_UpdateDate             = aOldChecklist.U_UpdateDate;
        
                            }
                        }
                        // Nothing reaches the new form until this call; every assignment above
                        // only changes the document object.
                        aNewTask.LoadToForm(aForm1);
                        // The source form is closed only after the copy is on screen, so a failure
                        // earlier leaves it open.
                        aForm.Close();
                        Memory.ReleaseComObject(aForm);
                    }
                    finally {
                        aForm1.Freeze(false);
                    }
                }

                // Checked on every click, including after a duplicate. Each branch hands the event
                // and a fresh Task document to the manager, then disposes the context menu.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add) {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.Task));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete) {
                    MatrixContextMenuManager.DeleteRow(menuEvent,
                        UdoFactoryClass.CreateDocument("", ObjectTypes.Task));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                          
                }
        
            }
            finally {
                // Runs on every path, including when the duplicate or a row command throws.
                Memory.ReleaseComObject(aForm);
            }
        
        }
    }
} 
