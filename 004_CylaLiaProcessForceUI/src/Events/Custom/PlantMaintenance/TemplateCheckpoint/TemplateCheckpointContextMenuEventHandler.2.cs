/*
 * Handles context-menu clicks for the template checkpoint form registered under
 * "DORBEFEN_TempCheck". On "Duplicate", it reads the active form into a document and opens a new
 * form of the same type in add mode. It then copies the header fields and every finding with a
 * non-empty find code, writes the result to the new form and closes the original. Separately,
 * matrix add-row and delete-row events go to MatrixContextMenuManager with a fresh template
 * checkpoint document, and the context menu is then disposed. The active form's COM object is
 * released in a finally block, so this happens even when an exception is thrown.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    using CylaLia.Core.DI;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Forms;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.UI.Events.Helpers;
    using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;

    /// <summary>
    /// The attribute carries the same form ID that the Duplicate branch passes to FormDispatcher to
    /// open the copy.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    internal class TemplateCheckpointContextMenuEventHandler : CylaLia.Core.UI.Events.ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click is processed; all handling happens after it.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }
        /// <summary>
        /// The Duplicate check and the matrix add/delete check are separate if blocks, so both are
        /// evaluated on every click.
        /// </summary>
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            SAPbouiCOM.Form formActive = menuEvent.CurrentForm;
            try
            {
                if (menuEvent.MenuUID == "Duplicate")
                {
                    API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TemplateCheckpoint);
                    document.LoadFromForm(formActive);
                    // Opens a second form of the same type; the source form stays open until the
                    // copy has been written to it.
                    var newForm = FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm(null);
                    try
                    {
                        // Freezing stops redraws while many fields are set; the finally block
                        // unfreezes it even if copying throws.
                        newForm.Freeze(true);
                        newForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                        API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint newDocument = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TemplateCheckpoint);
                        // The document starts from the new empty form's values, and the source's
                        // values then overwrite them field by field.
                        newDocument.LoadFromForm(newForm);
                        // Code is left empty, so the new template gets the next free code when
                        // it is added.
                        newDocument.Code = string.Empty;
                        newDocument.U_Type = document.U_Type;
                        newDocument.U_MIClass = document.U_MIClass;
                        newDocument.U_MICategory = document.U_MICategory;
                        newDocument.U_MICode = document.U_MICode;
                        newDocument.U_MIName = document.U_MIName;
                        newDocument.U_CheckScope = document.U_CheckScope;
                        newDocument.U_MeterType = document.U_MeterType;
                        newDocument.U_Aspect = document.U_Aspect;
                        newDocument.U_PointType = document.U_PointType;
                        newDocument.U_UoM = document.U_UoM;
                        newDocument.U_RequiredEntry = document.U_RequiredEntry;
                        newDocument.U_Done = document.U_Done;
                        newDocument.U_FollowUp = document.U_FollowUp;
                        newDocument.U_TemplateMainOrder = document.U_TemplateMainOrder;
                        newDocument.U_MainOrderStatus = document.U_MainOrderStatus;
                        newDocument.U_MainOrderPriority = document.U_MainOrderPriority;
                        newDocument.U_Memo = document.U_Memo;

                        // Findings with an empty find code are skipped, so blank rows are not
                        // carried into the copy.
                        foreach (API.Documents.PlantMaintenance.TemplateCheckpoint.IFindings findingError in document.Findings)
                        {
                            if (string.IsNullOrEmpty(findingError.U_FindCode))
                                continue;
                            var child = newDocument.Findings as API.Documents.PlantMaintenance.TemplateCheckpoint.Findings;
                            child.SetCurrentLine(newDocument.Findings.Count - 1);
                            child.U_Select = findingError.U_Select;
                            child.U_FindCode = findingError.U_FindCode;
                            child.U_Description = findingError.U_Description;
                            child.U_General = findingError.U_General;
                            child.U_MIClass = findingError.U_MIClass;
                            child.U_MICategory = findingError.U_MICategory;
                            newDocument.Findings.Add();
                        }

                        // Controls are set up for the new document before LoadToForm writes its
                        // values into them.
                        TemplateCheckpointForm.SetControls(newForm, newDocument, false);
                        newDocument.LoadToForm(newForm);
                        // The original form is closed only after the copy has been loaded into the
                        // new form.
                        formActive.Close();
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formActive);
                    }
                    finally
                    {
                        newForm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newForm);
                    }
                }
                // The event type is read again for the Delete branch rather than stored once.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TemplateCheckpoint));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.TemplateCheckpoint));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {
                // The active form's COM reference is released here whether or not an exception
                // occurred.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formActive);
            }
        }
    }
}
