/*
 * Reacts after a context menu item is clicked on a DORBEFEN_TempCheck form. The Duplicate entry
 * reads the clicked form into one template-checkpoint bean. It then opens a second form of the
 * same type in add mode, copies header fields and non-blank findings into a bean bound to that new
 * form, and writes the bean back to it. Separately, MatrixContextMenuManager classifies the click
 * as a row add or row delete, performs it with a fresh template-checkpoint bean, and disposes the
 * menu. Each form object obtained here is released as a COM object in a finally block.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.UI.Events.Helpers;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    /// <summary>
    /// Handles context menu clicks on DORBEFEN_TempCheck forms: Duplicate, plus adding and deleting
    /// grid rows.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    class TemplateCheckpointContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Nothing is done before the click; all work happens once the click has gone through.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {

        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            // The clicked form is released in the outer finally, so it is freed whether Duplicate
            // ran, a row action ran, or nothing matched.
            var SAPForm = menuEvent.CurrentForm;
            try
            {
                // Duplicate opens a new DORBEFEN_TempCheck form in add mode and fills it with the
                // header values and findings from the current form.
                if (menuEvent.MenuUID == "Duplicate")
                {
                    // The source bean only reads values from the form the user clicked; nothing is
                    // written back to that form.
                    var sourceUDO = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_TemplateCheckpoint);
                    ((UIUDOBean)sourceUDO).LoadFromForm(SAPForm);
                    var newForm = CylaLia.Core.UI.Forms.FormDispatcher.Dispatch("DORBEFEN_TempCheck").LoadForm();
                    try
                    {
                        // Freezing suppresses redraws while many fields are written, and the inner
                        // finally unfreezes and releases the new form even if copying throws.
                        newForm.Freeze(true);
                        // Add mode is set before the new bean reads the form, so the bean reads
                        // the form as it stands in add mode.
                        newForm.Mode = SAPbouiCOM.BoFormMode.fm_ADD_MODE;
                        var newDocument = (ITemplateCheckpoint)UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_TemplateCheckpoint);
                        ((UIUDOBean)newDocument).LoadFromForm(newForm);
                        // Code is left empty, so the duplicate gets the next free Code when it is
                        // added.
                        newDocument.Code = string.Empty;
                        // Header fields are copied one by one, so a field not listed here keeps
                        // whatever value the new form had after it was loaded.
                        newDocument.U_Type = sourceUDO.U_Type;
                        newDocument.U_MIClass = sourceUDO.U_MIClass;
                        newDocument.U_MICategory = sourceUDO.U_MICategory;
                        newDocument.U_MICode = sourceUDO.U_MICode;
                        newDocument.U_MIName = sourceUDO.U_MIName;
                        newDocument.U_CheckScope = sourceUDO.U_CheckScope;
                        newDocument.U_MeterType = sourceUDO.U_MeterType;
                        newDocument.U_Aspect = sourceUDO.U_Aspect;
                        newDocument.U_PointType = sourceUDO.U_PointType;
                        newDocument.U_UoM = sourceUDO.U_UoM;
                        newDocument.U_RequiredEntry = sourceUDO.U_RequiredEntry;
                        newDocument.U_Done = sourceUDO.U_Done;
                        newDocument.U_FollowUp = sourceUDO.U_FollowUp;
                        newDocument.U_TemplateMainOrder = sourceUDO.U_TemplateMainOrder;
                        newDocument.U_MainOrderStatus = sourceUDO.U_MainOrderStatus;
                        newDocument.U_MainOrderPriority = sourceUDO.U_MainOrderPriority;
                        newDocument.U_Memo = sourceUDO.U_Memo;
                        foreach (var finding in sourceUDO.Findings)
                        {
                            // Findings with an empty find code are skipped, so blank grid rows in
                            // the source are not carried over.
                            if (!string.IsNullOrEmpty(finding.U_FindCode))
                            {
                                ((IUDOChildBean)newDocument.Findings).SetCurrentLine(((IUDOChildBean)newDocument.Findings).Count - 1);
                                newDocument.Findings.U_Select = finding.U_Select;
                                newDocument.Findings.U_FindCode = finding.U_FindCode;
                                newDocument.Findings.U_Description = finding.U_Description;
                                newDocument.Findings.U_General = finding.U_General;
                                newDocument.Findings.U_MIClass = finding.U_MIClass;
                                newDocument.Findings.U_MICategory = finding.U_MICategory;
                                ((IUDOChildBean)newDocument.Findings).Add();
                            }
                        }
                        // SetControls runs before LoadToForm, so the new form's controls are
                        // prepared before the copied values are written into it.
                        Forms.Custom.PlantMaintenance.TemplateCheckpoint.TemplateCheckpointForm.SetControls(newForm, newDocument, false);
                        ((UIUDOBean)newDocument).LoadToForm(newForm);
                    }
                    finally
                    {
                        newForm.Freeze(false);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(newForm);
                    }
                }

                // This check is not an else branch of Duplicate, so it runs on every click,
                // Duplicate included. A click that is neither a row add nor a row delete passes
                // through untouched.
                if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Add)
                {

                    // The manager receives a newly created template-checkpoint bean for the row
                    // operation, and the menu is disposed only after the row has been added.
                    MatrixContextMenuManager.AddRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_TemplateCheckpoint));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
                else if (MatrixContextMenuManager.GetContextMenuEventType(menuEvent) == MatrixContextMenuManager.ContextMenuEventType.Delete)
                {

                    // The delete path mirrors the add path: a fresh bean is passed in, and the
                    // menu is disposed afterwards.
                    MatrixContextMenuManager.DeleteRow(menuEvent, UdoFactoryClass.CreateDocument("", ObjectTypes.PlantMaintenance_TemplateCheckpoint));
                    MatrixContextMenuManager.DisposeContextMenu(menuEvent);
                }
            }
            finally
            {

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(SAPForm);
            }
        }
    }
}
