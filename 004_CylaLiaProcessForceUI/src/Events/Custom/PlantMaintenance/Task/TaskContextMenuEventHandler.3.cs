/*
 * Handles context menu clicks on the "DORBEFEN_Task" form. For "Duplicate", the current form is
 * read into a task document, a new task form is opened in add mode, and the header fields and
 * qualifying checklist lines are copied into a fresh document that is then written to the new
 * form. Separately, matrix add-row and delete-row menu events go to MatrixContextMenuManager with
 * a new task document, and the context menu is disposed afterwards. The clicked form is released
 * on every path.
 */
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Task
{
    [EnableEvent("DORBEFEN_Task")]
    class TaskContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// The before-click handler is empty, so no menu click is blocked here.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            Form form = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    API.Documents.PlantMaintenance.Task.ITask TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.utPF_Task);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(form);
                    // newUdo is loaded from the new, empty add-mode form first, so that the copied
                    // values land in a document built from that form.
                    var TemporaryForm = FormDispatcher.Dispatch("DORBEFEN_Task").LoadForm();
                    try
                    {
                        TemporaryForm.Freeze(true);
                        TemporaryForm.Mode = BoFormMode.fm_ADD_MODE;
                        API.Documents.PlantMaintenance.Task.ITask newUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.utPF_Task);
                        (newUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                        // Header fields are copied one by one, and any field not listed keeps the
                        // value it got from the new form.
                        newUdo.Code = TemporaryUdo.Code;
                        newUdo.U_Class = TemporaryUdo.U_Class;
                        newUdo.U_Trade = TemporaryUdo.U_Trade;
                        newUdo.U_Description = TemporaryUdo.U_Description;
                        newUdo.U_EstimatedDuration = TemporaryUdo.U_EstimatedDuration;
                        newUdo.U_PeopleRequired = TemporaryUdo.U_PeopleRequired;
                        newUdo.U_OutOfService = TemporaryUdo.U_OutOfService;
                        newUdo.U_Language = TemporaryUdo.U_Language;
                        newUdo.U_PrintWithDocument = TemporaryUdo.U_PrintWithDocument;
                        newUdo.U_Instructions = TemporaryUdo.U_Instructions;

                        foreach (API.Documents.PlantMaintenance.Task.IChecklist cLine in TemporaryUdo.Checklists)
                        {
                            // A checklist line is copied only when both U_CheckCode and U_MICode
                            // are non-empty. For example, a line with a check code and an empty MI
                            // code is skipped.
                            if (!string.IsNullOrEmpty(cLine.U_CheckCode) && !string.IsNullOrEmpty(cLine.U_MICode))
                            {
                                // Each copy writes into the line at Count - 1 and then calls Add,
                                // and the next copy again targets the last line.
                                newUdo.Checklists.SetCurrentLine(newUdo.Checklists.Count - 1);
                                newUdo.Checklists.U_Sequence = cLine.U_Sequence;
                                newUdo.Checklists.U_CheckCode = cLine.U_CheckCode;
                                newUdo.Checklists.U_CheckScope = cLine.U_CheckScope;
                                newUdo.Checklists.U_Type = cLine.U_Type;
                                newUdo.Checklists.U_RequiredEntry = cLine.U_RequiredEntry;
                                newUdo.Checklists.U_Done = cLine.U_Done;
                                newUdo.Checklists.U_MeterType = cLine.U_MeterType;
                                newUdo.Checklists.U_Aspect = cLine.U_Aspect;
                                newUdo.Checklists.U_AspectDescription = cLine.U_AspectDescription;
                                newUdo.Checklists.U_PointType = cLine.U_PointType;
                                newUdo.Checklists.U_PointTypeDescription = cLine.U_PointTypeDescription;
                                newUdo.Checklists.U_Findings = cLine.U_Findings;
                                newUdo.Checklists.U_MICode = cLine.U_MICode;
                                newUdo.Checklists.U_FollowUp = cLine.U_FollowUp;
                                newUdo.Checklists.U_TemplateMainOrder = cLine.U_TemplateMainOrder;
                                newUdo.Checklists.U_MainOrderStatus = cLine.U_MainOrderStatus;
                                newUdo.Checklists.U_MainOrderPriority = cLine.U_MainOrderPriority;
                                newUdo.Checklists.U_UpdatedBy = cLine.U_UpdatedBy;
                                newUdo.Checklists.U_UpdateDate = cLine.U_UpdateDate;
                                newUdo.Checklists.Add();
                            }
                        }
                        (newUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    }
                    finally
                    {
                        // The new form is unfrozen and released even if copying or LoadToForm
                        // throws.
                        TemporaryForm.Freeze(false);
                        DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    }
                }



                // These matrix checks run on every click, including after Duplicate. Add and
                // Delete each get a newly created task document.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.utPF_Task));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.utPF_Task));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {
                // Releases the clicked form whatever branch ran or threw.
                DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
