/*
 * Handles item events on forms whose FormTypeEx is DORBEFEN_ComplaintRsn, which is what
 * HandleEvent checks. Pressing the CmpGCdLnk item reads the complaint reason from the form, looks
 * up the matching group record and opens the complaint group master data form on it. When the
 * CFL_GroupCode choose-from-list returns a selection, the group code, name and table key from the
 * chosen row are copied into the reason and written back to the form. The COM objects each handler
 * takes are released in finally blocks, and exceptions are passed to ExceptionHandler instead of
 * being thrown.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    [Log(AttributeTargetTypes ="CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason.ComplaintReasonEventHandler", AttributeTargetMemberAttributes =PostSharp.Extensibility.MulticastAttributes.Public | PostSharp.Extensibility.MulticastAttributes.Instance)]
    class ComplaintReasonEventHandler : ApplicationItemEvent
    {
        public ComplaintReasonEventHandler()
            : base()
        {
        }
        /// <summary>
        /// Only presses on CmpGCdLnk are handled here, and presses on any other item pass through
        /// untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CmpGCdLnk")
            {
                 Form formUID = itemEvent.CurrentForm;
                try
                {
                     // The reason is read from what the form currently shows, so a group code that
                     // has not been saved yet is still the one looked up.
                     IComplaintReason currentData = UdoFactoryClass.CreateDocument("", ObjectTypes.otQualityControlComplaintReason);
                    currentData.LoadFromForm(formUID);
                    // Bubbling is turned off before the lookup, so default handling stays
                    // cancelled even when no group matches or the lookup throws.
                    SetBubbleEvent(false);
                     // The U_GrpCode stored on the reason is looked up in @DORBEFEN_OCGR to find that
                     // group's record key. An empty result means no group matches, and then no
                     // form is opened.
                     string query = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OCGR", "Code", "U_GrpCode", currentData.U_GrpCode);
                    if (string.IsNullOrEmpty(query)==false)
                        FormOpener.OpenMasterDataForm("DORBEFEN_CGR", query, ObjectTypes.otQualityControlComplaintGroup, false);
                }
                catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
                finally { Memory.ReleaseComObject(formUID); }
            }
        }
        /// <summary>
        /// Runs after a choose-from-list closes. Only CFL_GroupCode is acted on.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
             Form formUID = itemEvent.CurrentForm;
             ChooseFromListEvent choseFromListEvt = itemEvent.CFL_Event;
             DataTable selectedData = choseFromListEvt.SelectedObjects;
            try
            {
                // A null table or zero rows, as when the list is closed without a choice, leaves
                // the form unchanged.
                if (selectedData != null)
                {
                     DataRows selectedDataRow = selectedData.Rows;
                    if (choseFromListEvt.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            if (choseFromListEvt.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IComplaintReason currentData = UdoFactoryClass.CreateDocument("", ObjectTypes.otQualityControlComplaintReason);
                                currentData.LoadFromForm(formUID);
                                // Only row 0 is read, so if several groups are selected, just the
                                // first is used.
                                currentData.U_GrpCode = selectedData.GetValue("U_GrpCode", 0);
                                currentData.DS_GroupName = selectedData.GetValue("U_GrpName", 0);
                                currentData.DS_GroupTableCode = selectedData.GetValue("Code", 0);
                                // LoadToForm writes the whole reason back, including the three
                                // group fields just set.
                                currentData.LoadToForm(formUID);
                                // Moving the form to update mode lets the user save the new group.
                                // In add mode the record does not exist yet, and changing the mode
                                // would leave add mode, so add mode is left as it is, and so is find mode.
                                if (formUID.Mode != BoFormMode.fm_ADD_MODE && formUID.Mode != BoFormMode.fm_FIND_MODE)
                                    formUID.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {
                            // The rows collection is released even when the list is not
                            // CFL_GroupCode or the update fails.
                            Memory.ReleaseComObject(selectedDataRow);
                        }
                    }
                }
            }
            catch (Exception ex) { ExceptionHandler.RegisterError(ex.Message, true, ex); }
            finally { Memory.ReleaseComObject(selectedData); Memory.ReleaseComObject(choseFromListEvt);Memory.ReleaseComObject(formUID); }
        }
        /// <summary>
        /// Returns true only for an exact, case-sensitive match on the form type.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
