/*
 * Handles the add, update, delete and load data events of the bill-of-materials technology form by
 * moving form state into a bill-of-material document and back. Before add, update and delete, a
 * new document is created in the udo field, filled from the form and checked, and SetBubbleEvent
 * cancels the action with an error text when a check fails or throws. The matching After handler
 * then reports ActionSuccess to that same udo, so each After event depends on its Before event
 * having run first. Load events and a finished add clear the form's data tables and user data
 * sources. Each handler that freezes the form releases it in a finally block.
 */
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;


namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    using CylaLia.Core.Connection;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;

    /// <summary>
    /// Runs only for forms of type "DORBEFEN_OBOMTech"; HandleEvent repeats the same type check per
    /// event.
    /// </summary>
    [EnableEvent("DORBEFEN_OBOMTech")]
    public class BillOfMaterialsTechnologyDataEventHandler : ApplicationDataEvent
    {
        public BillOfMaterialsTechnologyDataEventHandler()
        {
            MtxUpdateselectedvalue = -1;
        }

        /// <summary>
        /// Blanks three user data sources by their IDs, so all three must exist on the form.
        /// </summary>
        internal void ClearSelection_UDF(SAPbouiCOM.Form frm)
        {
            frm.DataSources.UserDataSources.Item("OprGrdSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("RoutingsSR").Value = string.Empty;
            frm.DataSources.UserDataSources.Item("OBOpGrdSR").Value = string.Empty;
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    oForm.Freeze(true);
                    // A new document replaces whatever udo held from an earlier event, and
                    // OnFormDataAddAfter reads this same instance.
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    // Grid rows and technology instructions are copied into the form's data
                    // sources before LoadFromForm reads the form, so that the document is built
                    // with them included.
                    BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(oForm, true);
                    BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(oForm);
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    // A false result cancels the add and shows the document's ErrorDescription.
                    // SetBubbleEvent with no arguments lets the add go ahead.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent();
                }
                catch (System.Exception ex)
                {
                    // Any exception thrown while preparing the add cancels it and shows the
                    // exception text, instead of letting the exception escape.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;
            try
            {
                // AfterAdd is told whether the add was committed. Its errors are logged and shown
                // but do not stop the form reset below.
                try
                {
                    (udo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    oForm.Freeze(true);

                    // After an add the form is emptied for the next entry: every data table loses
                    // its rows and every user data source is set to an empty string. With three
                    // tables, for example, indices 0, 1 and 2 are cleared.
                    for (int i = 0; i < oForm.DataSources.DataTables.Count; i++)
                    {
                        oForm.DataSources.DataTables.Item(i).Rows.Clear();
                    }
                    for (int i = 0; i < oForm.DataSources.UserDataSources.Count; i++)
                    {
                        oForm.DataSources.UserDataSources.Item(i).Value = string.Empty;
                    }

                    // Only the nine combo boxes named here are cleared. A new combo box that must
                    // also start empty needs its own line.
                    UITools.ClearComboBox((oForm.Items.Item("rtgOBCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("OBItmCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("OBPoprCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("operOPCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("rtgOPCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("operRPCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("resRPCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("rtgRPCbx").Specific as SAPbouiCOM.ComboBox));
                    UITools.ClearComboBox((oForm.Items.Item("rtgInCbx").Specific as SAPbouiCOM.ComboBox));
                }
                catch
                {
                    throw;
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;
            try
            {
                // Unlike the add path, this takes the form from CurrentForm rather than looking it
                // up by FormUID.
                oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    // This passes false where the add path passes true. The rest of the
                    // preparation sequence is the same.
                    BillOfMaterialsTechnologyEventHandler.SaveAllDataTablesToDbDataSource(oForm, false);
                    BillOfMaterialsTechnologyEventHandler.SetTechInstructionsIntoUDS(oForm);
                    (udo as UIUDOBean).LoadFromForm(oForm, true);
                    (udo as BillOfMaterial).WithoutComBoBox = true;
                    // WithoutComBoBox was set just above and is reset only in the finally block of
                    // OnFormDataUpdateAfter, so it stays on udo until that handler runs.
                    if (!(udo as UIUDOBean).LoadToFormBeforeUpdate(oForm))
                        SetBubbleEvent(false, udo.ErrorDescription);
                    else
                        SetBubbleEvent();
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;
            try
            {
                oForm = businessObjectInfo.CurrentForm;
                try
                {
                    oForm.Freeze(true);
                    (udo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (udo as UIUDOBean).LoadToForm(oForm);
                    // If the "Load" source is missing, Item throws. The catch then adds it as a
                    // short number of length 5 and sets the same value.
                    try
                    {
                        oForm.DataSources.UserDataSources.Item("Load").Value = "6";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "6";
                    }
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
                finally
                {
                    (udo as BillOfMaterial).WithoutComBoBox = false;
                    // The WithoutComBoBox reset just above sits in finally, so it also happens
                    // when AfterUpdate or LoadToForm throws.
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;
            try
            {
                oForm = businessObjectInfo.CurrentForm;
                // The document is created outside the inner try. A failure here is rethrown rather
                // than turned into a cancelled delete.
                udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                try
                {
                    oForm.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(oForm);
                    // When CanDelete returns true, no SetBubbleEvent call is made, so the event's
                    // bubble state is left as it was.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, udo.ErrorDescription);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (udo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (System.Exception ex)
                {
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    StatusBarTools.DisplayErrorMessage(ex.Message);
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                // Rows and values left from the previous record are cleared before the new one
                // loads. The form is not frozen during this step.
                for (int i = 0; i < Form.DataSources.DataTables.Count; i++)
                {
                    Form.DataSources.DataTables.Item(i).Rows.Clear();
                }
                for (int i = 0; i < Form.DataSources.UserDataSources.Count; i++)
                {
                    Form.DataSources.UserDataSources.Item(i).Value = string.Empty;
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form oForm;
            try
            {
                oForm = businessObjectInfo.CurrentForm;

                try
                {
                    oForm.Freeze(true);
                    // A local document is used here, so loading a record leaves the udo field
                    // untouched.
                    IBillOfMaterial bom = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.BillOfMaterial) as IBillOfMaterial;
                    (bom as UIUDOBean).LoadFromForm(oForm);
                    (bom as UIUDOBean).LoadToFormAfterLoad(oForm);

                    // The clicks run only when at least one routing has a non-empty U_RtgCode. For
                    // routings with codes "" and "R1" the count is 1, so the Routings matrix cell
                    // in row 1 is clicked and then OprGrd row 0 is selected through its RowsHeader
                    // column.
                    if(bom.Routings.Count(p => !string.IsNullOrEmpty(p.U_RtgCode))>0)
                    {
                        ((SAPbouiCOM.Matrix)oForm.Items.Item("Routings").Specific).Columns.Item(0).Cells.Item(1).Click(SAPbouiCOM.BoCellClickType.ct_Regular);
                        ((SAPbouiCOM.Grid)oForm.Items.Item("OprGrd").Specific).Columns.Item("RowsHeader").Click(0, false);
                    }

                    // View mode is kept as it is. Any other mode is set to OK mode after the load.
                    if (oForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        oForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool ret;
            try
            {
                // string.Equals is an ordinal, case-sensitive comparison, so a type such as
                // "dorbefen_obomtech" does not match. A null FormTypeEx throws a
                // NullReferenceException, which is rethrown.
                ret = businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OBOMTech");
            }
            catch
            {
                throw;
            }
            return ret;
        }

    }
}
