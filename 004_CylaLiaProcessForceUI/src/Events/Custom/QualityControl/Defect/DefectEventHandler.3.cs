/*
 * Handles item events on the DORBEFEN_Defect form: following the defect group link, refreshing the
 * form after chosen fields change, and taking a defect group picked from a choose-from-list. Each
 * handler builds a new defect object through UdoFactoryClass, fills it from the form with
 * LoadFromForm, then reads or changes it and, where needed, writes it back with LoadToForm. No
 * object is kept between events; only validatingControls, filled in the constructor, lasts for the
 * handler's lifetime.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    class DefectEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Lists the item UIDs whose change triggers a form refresh in OnValidateAfter; the list
        /// grows past its initial capacity of one when the second UID is added.
        /// </summary>
        public DefectEventHandler()
        {
            validatingControls = new List<string>(1);
            validatingControls.Add("defCodTbx");
            validatingControls.Add("defGrCTbx");
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only the link button defGrCLnk is handled; every other pressed item passes through
            // untouched.
            if (itemEvent.ItemUID == "defGrCLnk")
            {
                Form oForm = itemEvent.CurrentForm;
                try
                {
                    IDefect udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BO_Defects) as IDefect;
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    // Cancels the default link action before the lookup, so it stays cancelled
                    // even if the query or form opening throws.
                    SetBubbleEvent(false);

                    // Queries table @DORBEFEN_ODEG with the columns Code and U_DefGrpCode and the
                    // form's group code, giving the key for the group's master data form; a null
                    // or empty result opens nothing.
                    string defGrCTbxValue = QueryManager.ExecuteSimpleQuery<string>(String.Empty, "@DORBEFEN_ODEG", "Code", "U_DefGrpCode", udo.U_DefGrpCode);
                    if (!string.IsNullOrEmpty(defGrCTbxValue))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_43", defGrCTbxValue, ObjectTypes.BO_DefectGroups, false);
                    }

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Refreshes only when the validated item changed and is in validatingControls. The object
        /// reads the form and writes back, so LoadToForm can update the rest of the form from the
        /// new value.
        /// </summary>
        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            if (itemEvent.ItemChanged && validatingControls.Contains(itemEvent.ItemUID))
            {
                // The object is created outside the try, so a failure in the factory is not caught
                // here.
                IDefect udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BO_Defects) as IDefect;
                try
                {
                    oForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    (udo as UIUDOBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormRefreshError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    oForm.Freeze(false);
                    // The form is released here after a refresh, and in the else branch when skipped.
                    Memory.ReleaseComObject(oForm);

                }
            }
            else
            {
                // The form reference is taken at the top for every event, so it must be released
                // on this path as well.
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// When a choose-from-list returns at least one row and its UID is CFL_GroupCode, the group
        /// code, name, remarks and table Code are copied from the selected row into the object and
        /// written back to the form.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form oForm = itemEvent.CurrentForm;
            SAPbouiCOM.ChooseFromListEvent oCFLEvento = itemEvent.CFL_Event;
            DataTable resultDataTable = oCFLEvento.SelectedObjects;
            try
            {
                if (resultDataTable != null)
                {
                    DataRows oDataRows = resultDataTable.Rows;
                    if (oDataRows.Count > 0)
                    {
                        try
                        {
                            if (oCFLEvento.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IDefect udo = UdoFactoryClass.CreateDocument("", ObjectTypes.BO_Defects) as IDefect;
                                ((udo as UIUDOBean)).LoadFromForm(oForm);
                                // Only row 0 is read, so if several rows are selected the rest are
                                // ignored.
                                udo.U_DefGrpCode = resultDataTable.GetValue("U_DefGrpCode", 0);
                                udo.DS_DefectGroupName = resultDataTable.GetValue("U_DefGrpName", 0);
                                udo.DS_DefectGroupRemarks = resultDataTable.GetValue("U_DefGrpRemarks", 0);
                                udo.DS_DefectGroupTableCode = resultDataTable.GetValue("Code", 0);
                                (udo as UIUDOBean).LoadToForm(oForm);
                                // Outside add mode the form is put into update mode so the change
                                // counts as an edit to save; in add mode it is left as is.
                                if (oForm.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }
                        finally
                        {
                            // The row collection is released in its own finally because it is
                            // taken only when the data table is not null.
                            Memory.ReleaseComObject(oDataRows);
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
                Memory.ReleaseComObject(resultDataTable);
                Memory.ReleaseComObject(oCFLEvento);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Limits these item events to forms whose FormTypeEx is DORBEFEN_Defect.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_Defect";
        }

    }
}
