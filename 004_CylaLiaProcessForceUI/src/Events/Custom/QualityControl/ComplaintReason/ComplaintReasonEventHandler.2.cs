/*
 * Handles item events on DORBEFEN_ComplaintRsn forms. Pressing the CmpGCdLnk link opens the
 * matching complaint group master data form in place of the default link action. Choosing from the
 * CFL_GroupCode list copies the chosen group's code, name and table Code into the complaint reason
 * and back onto the form. Both paths work through a complaint reason UDO filled from the form.
 */
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    using System;

    using SAPbouiCOM;

    using CylaLia.Core;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Controls.Formatting;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;

    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ComplaintRsn")]
    internal class ComplaintReasonEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Only the CmpGCdLnk item is handled; a press on any other item passes through untouched.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "CmpGCdLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocQCComplaintRsn);

                    (udo as UIUDOBean).LoadFromForm(form);

                    // The default link handling is cancelled before the query runs, so it stays
                    // cancelled even when no group is found or the query throws.
                    SetBubbleEvent(false);

                    // Finds the row Code in @DORBEFEN_OCGR whose U_GrpCode matches the reason's
                    // group. The form is opened only when a match is found.
                    string GrpUDOCode = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OCGR", "Code", "U_GrpCode", udo.U_GrpCode);
                    if (!string.IsNullOrEmpty(GrpUDOCode))
                    {
                        CylaLia.ProcessForce.API.UI.FormOpener
                            .OpenMasterDataForm("DORBEFEN_CGR", GrpUDOCode, ObjectTypes.DocQCComplaintGrp,
                                                false);
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }

            }


        }
        /// <summary>
        /// Acts only when the CFL_GroupCode list returns at least one row. Only row 0 is read, so
        /// when several rows are selected the first one wins.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            ChooseFromListEvent vCFLEvent = itemEvent.CFL_Event;
            var vTable = vCFLEvent.SelectedObjects;
            try
            {
                if (vTable != null)
                {
                    var vDataRows = vTable.Rows;
                    if (vCFLEvent.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            string ChoosedUID = vCFLEvent.ChooseFromListUID;
                            if (ChoosedUID == "CFL_GroupCode")
                            {
                                
                                IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocQCComplaintRsn);
                                (udo as UIUDOBean).LoadFromForm(form);
                                
                                udo.U_GrpCode = vTable.GetValue("U_GrpCode", 0);
                                udo.DS_GroupName = vTable.GetValue("U_GrpName", 0);
                                udo.DS_GroupTableCode = vTable.GetValue("Code", 0);
                                
                                (udo as UIUDOBean).LoadToForm(form);
                                // Outside add mode, the form is switched to update mode so that
                                // the copied group counts as a pending change that must be saved;
                                // in add mode the form stays in add mode.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                {
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                        }

                        finally
                        {
                            // The row collection is released in this inner finally, and the table,
                            // event and form in the outer one.
                            Memory.ReleaseComObject(vDataRows);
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
                Memory.ReleaseComObject(vTable);
                Memory.ReleaseComObject(vCFLEvent);
                Memory.ReleaseComObject(form);

            }
		}
        /// <summary>
        /// Restricts these item handlers to DORBEFEN_ComplaintRsn forms.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
