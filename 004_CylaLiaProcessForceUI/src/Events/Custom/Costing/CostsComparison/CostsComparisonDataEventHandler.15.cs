/*
 * Handles the data events of the costs comparison form by copying the form into a costs comparison
 * document object and back, with HandleEvent limiting it to that form type. Before add, update and
 * delete, it reads the form into a new document and runs that document's checks. If a check fails,
 * it cancels the action with the document's error text. After an add, and before a delete that
 * passes its check, it blanks the BatchSize and BomCode user data sources. Update is split over
 * two calls that share TemporaryForm and TemporaryData, so OnFormDataUpdateAfter must follow an
 * OnFormDataUpdateBefore that did not cancel.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    /// <summary>
    /// The attribute and HandleEvent both name the same form type string, so a change to one must
    /// be matched in the other.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CostsComp")]
    public class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        public CostsComparisonDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // A new document object is created for every event and overwrites TemporaryData, so
            // nothing from an earlier event carries over.
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.t_DORBEFEN_O_CostsComparison) as ICostsComparison;
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze is lifted in the finally block, so the form is unfrozen whether the
                // checks pass, fail or throw.
                oForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(oForm);
                if (!((UIUDOBean)TemporaryData).LoadToFormBeforeAdd(oForm))
                {
                    // Setting the bubble event to false stops the add and passes on the document's
                    // ErrorDescription.
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and the error is both registered and shown to
                // the user.
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            DataSource oDataSource = null;
            UserDataSources oDataSources = null;
            UserDataSource oDS = null, oDS2 = null;
            oForm = businessObjectInfo.CurrentForm;

            // Reset batch size data
            oDataSource = oForm.DataSources;
            oDataSources = oDataSource.UserDataSources;
            // These Item lookups sit outside the try, so only failures of the two value
            // assignments below are swallowed.
            oDS = oDataSources.Item("BatchSize");
            oDS2 = oDataSources.Item("BomCode");
            try
            {
                oDS.ValueEx = "";
                oDS2.ValueEx = "";
            }
            catch { }
            finally
            {
                // COM objects are released in the reverse order of their acquisition, down to the
                // form.
                Memory.ReleaseComObject(oDS2);
                Memory.ReleaseComObject(oDS);
                Memory.ReleaseComObject(oDataSources);
                Memory.ReleaseComObject(oDataSource);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.t_DORBEFEN_O_CostsComparison) as ICostsComparison;
            // The form is kept in TemporaryForm because OnFormDataUpdateAfter reuses it and the
            // document loaded here.
            TemporaryForm = businessObjectInfo.CurrentForm;
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(TemporaryForm);
                if (!((UIUDOBean)TemporaryData).LoadToFormBeforeUpdate(TemporaryForm))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }
            catch (Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // When the update goes ahead, the form is not released here, because
                // OnFormDataUpdateAfter still uses it and releases it at its end.
                if (cancelled)
                    Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            DataSource oDataSource = null;
            UserDataSources oDataSources = null;
            UserDataSource dsLoad = null;

            // No form is taken from businessObjectInfo here; everything comes from the
            // TemporaryForm and TemporaryData stored by OnFormDataUpdateBefore.
            oDataSource = TemporaryForm.DataSources;
            oDataSources = oDataSource.UserDataSources;
            try
            {
                // Adding "Load" throws if it already exists, and that exception is ignored, so
                // after this line the data source exists either way.
                try { oDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); } catch { }
                try
                {
                    ((UIUDOBean)TemporaryData).LoadToForm(TemporaryForm);
                    // Both the success path and the error path unfreeze the form, and an error
                    // here is registered without cancelling anything, since the update has already
                    // been saved.
                    TemporaryForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                dsLoad = oDataSources.Item("Load");
                // Marks the "Load" flag as 1 once the document has been written back after an
                // update, while OnFormDataLoadBefore resets it to 0.
                try { dsLoad.ValueEx = "1"; }
                catch { }
            }
            finally
            {
                if (dsLoad != null)
                {
                    Memory.ReleaseComObject(dsLoad);
                }
                Memory.ReleaseComObject(oDataSources);
                Memory.ReleaseComObject(oDataSource);
                Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            DataSource oDataSource = null;
            UserDataSources oDataSources = null;
            UserDataSource oDS = null, oDS2 = null;

            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.t_DORBEFEN_O_CostsComparison) as ICostsComparison;
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;

            try
            {
                oForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(oForm);
                // Here the check is the document's CanDelete rather than a LoadToForm method, and
                // the user fields are blanked only when it passes.
                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // Reset batch size data
                    oDataSource = oForm.DataSources;
                    oDataSources = oDataSource.UserDataSources;
                    oDS = oDataSources.Item("BatchSize");
                    oDS2 = oDataSources.Item("BomCode");
                    try
                    {
                        oDS.ValueEx = "";
                        oDS2.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(oDS2);
                        Memory.ReleaseComObject(oDS);
                        Memory.ReleaseComObject(oDataSources);
                        Memory.ReleaseComObject(oDataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// No cleanup is done after a delete; the user fields were already blanked in
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Do nothing
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = null;
            DataSource oDataSource = null;
            UserDataSources oDataSources = null;
            UserDataSource oDS = null, oDS2 = null;

            oForm = businessObjectInfo.CurrentForm;

            oDataSource = oForm.DataSources;
            oDataSources = oDataSource.UserDataSources;

            try
            {
                // Item throws when "Load" has not been created on this form yet, and the catch
                // below then adds it with the value 0.
                oDS = oDataSources.Item("Load");
                try
                {
                    oDS.ValueEx = "0";
                }
                finally
                {
                    Memory.ReleaseComObject(oDS);
                }
            }
            catch
            {
                // The data source is created here with length 5, while OnFormDataUpdateAfter uses
                // length 1; whichever runs first on a form decides the length.
                oDS2 = oDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                try
                {
                    oDS2.ValueEx = "0";
                }
                catch { }
                finally
                {
                    Memory.ReleaseComObject(oDS2);
                }
            }
            finally
            {
                Memory.ReleaseComObject(oDataSources);
                Memory.ReleaseComObject(oDataSource);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.t_DORBEFEN_O_CostsComparison) as ICostsComparison;
            Form oForm = null;
            oForm = businessObjectInfo.CurrentForm;
            try
            {
                // The document is filled from the freshly loaded form and written straight back,
                // so any values it derives appear on screen before the matrix is locked.
                oForm.Freeze(true);
                ((UIUDOBean)TemporaryData).LoadFromForm(oForm);
                ((UIUDOBean)TemporaryData).LoadToForm(oForm);
                // Passes TemporaryData, whose ExampleBatchSizes rows were just filled by
                // LoadFromForm.
                SetBatchSizeMatrix(oForm, TemporaryData);
            }
            catch (Exception ex)
            {
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Writing values back can leave a freshly loaded record in update mode, so update
                // mode is switched to OK mode, while any other mode is left alone.
                if (oForm.Mode == BoFormMode.fm_UPDATE_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive on FormTypeEx.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Makes the batch-size and BOM cells of the default row in matrix DORBEFEN_CMP1 read-only.
        /// </summary>
        public static void SetBatchSizeMatrix(Form form, ICostsComparison udo)
        {
            Items oS = form.Items;
            SAPbouiCOM.Item oItem = oS.Item("DORBEFEN_CMP1");
            Matrix oMatrix = oItem.Specific as Matrix;
            CommonSetting cs = oMatrix.CommonSetting;
            try
            {
                // Loops to Count - 1, so with 3 lines, i runs 0 to 2. Matrix rows are 1-based,
                // hence i + 1.
                for (int sLine = udo.ExampleBatchSizes.Count - 1, i = 0; i <= sLine; i++)
                {
                    // SetCurrentLine moves the row cursor, so U_IsDefault is read from row i.
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        // For example, if the default row is at index 1, cells in columns 3 and 4
                        // of matrix row 2 become read-only; the break means only the first row
                        // marked "Y" is locked, and an empty list locks nothing.
                        cs.SetCellEditable(i + 1, 3, false);
                        cs.SetCellEditable(i + 1, 4, false);
                        break;
                    }
                }
            }
            finally
            {
                // The matrix objects are released even if a cell call throws, but the form itself
                // stays owned by the caller.
                Memory.ReleaseComObject(cs);
                Memory.ReleaseComObject(oMatrix);
                Memory.ReleaseComObject(oItem);
                Memory.ReleaseComObject(oS);
            }
        }
    }
}
