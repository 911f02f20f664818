/*
 * Keeps the defect form in step with its defect group by handling its item events. Pressing the
 * group link loads the form into a defect document, looks up the group's code and opens the defect
 * group master data form. Changing either code textbox reloads the form through the same kind of
 * document. Picking a group from the choose-from-list copies the group fields into the form and
 * marks an existing record as updated. Each handler takes COM objects from the event and releases
 * them in finally blocks, so they are freed even when a step throws.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    /// <summary>
    /// Only forms of type "DORBEFEN_Defect" reach this handler; HandleEvent below applies the same
    /// type check.
    /// </summary>
    [EnableEvent("DORBEFEN_Defect")]
    [Log]
    internal class DefectEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the two code textboxes listed here trigger the reload in OnValidateAfter.
        /// </summary>
        public DefectEventHandler()
        {
            validatingControls = new List<string>(1);
            validatingControls.Add("defCodTbx");
            validatingControls.Add("defGrCTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the group link is handled; any other pressed item passes through with the event
            // still bubbling.
            if (itemEvent.ItemUID == "defGrCLnk")
            {
                var oForm = itemEvent.CurrentForm;
                try
                {
                    API.Documents.QualityControl.Defect.IDefect oDefect = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Defect);
                    oDefect.LoadFromForm(oForm);
                    // Bubbling is switched off before the lookup, so the platform's own link
                    // action does not run even if the lookup throws or finds nothing.
                    SetBubbleEvent(false);
                    // The query gets the table, its Code column, the U_DefGrpCode column and the
                    // group code read from the form; a null or empty result opens no form.
                    var defectGroupCode =
                       QueryManager.ExecuteSimpleQuery<string>(string.Empty, "@DORBEFEN_ODEG"
                                                                   , "Code", "U_DefGrpCode"
                                                                   , oDefect.U_DefGrpCode);
                    if (!string.IsNullOrEmpty(defectGroupCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_43", defectGroupCode, API.Core.ObjectTypes.DefectGroup, false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // The form is taken from the event before the try, so it is released here on
                    // every path.
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            // ItemChanged filters out validations where the user left the field without editing
            // it, so an unchanged field causes no reload.
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                API.Documents.QualityControl.Defect.IDefect oDefect = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Defect);
                try
                {
                    // Freezing hides redraws while the document writes back; the finally block
                    // unfreezes even when loading fails, or the form would stay frozen.
                    oForm.Freeze(true);
                    // Loading into the document and writing it straight back refreshes the form
                    // from whatever the document holds after reading the new code.
                    oDefect.LoadFromForm(oForm);
                    oDefect.LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // The user sees the error in the status bar, and it is also registered with
                    // the exception handler.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", new object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    Memory.ReleaseComObject(oForm);
                }
            }
            else
            {
                // Validations that are not handled still release the form, since it was taken
                // before the check.
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;
            var cflEvent = itemEvent.CFL_Event;
            var objects = cflEvent.SelectedObjects;
            try
            {
                // The null check and the row count check cover a list closed with nothing
                // selected.
                if (objects != null)
                {
                    var oRows = objects.Rows;
                    if (oRows.Count > 0)
                    {
                        try
                        {
                            if (cflEvent.ChooseFromListUID == "CFL_GroupCode")
                            {
                                API.Documents.QualityControl.Defect.IDefect oDefect = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Defect);
                                oDefect.LoadFromForm(oForm);
                                // Only row 0 is read, so when several rows are chosen just the
                                // first one is copied into the form.
                                oDefect.U_DefGrpCode = objects.GetValue("U_DefGrpCode", 0);
                                oDefect.DS_DefectGroupName = objects.GetValue("U_DefGrpName", 0);
                                oDefect.DS_DefectGroupRemarks = objects.GetValue("U_DefGrpRemarks", 0);
                                oDefect.DS_DefectGroupTableCode = objects.GetValue("Code", 0);
                                oDefect.LoadToForm(oForm);
                                // A record that already exists is flagged as changed so the user
                                // can save the new group. Add and find modes are left as they are, because
                                // switching them to update would break the insert or the search.
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE && oForm.Mode != BoFormMode.fm_FIND_MODE)
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            // The rows object is released in its own finally, before the outer
                            // block frees the selected objects, the event and the form.
                            Memory.ReleaseComObject(oRows);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(objects);
                Memory.ReleaseComObject(cflEvent);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// The type matches the EnableEvent attribute; events from any other form return false.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
