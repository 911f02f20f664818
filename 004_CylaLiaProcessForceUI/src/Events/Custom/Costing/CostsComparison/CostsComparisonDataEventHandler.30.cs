/*
 * Handles add, update, delete and load events of the costs comparison form. Each handler that
 * checks data loads the form into a fresh costs comparison document in TemporaryData; when the
 * check fails or throws, it cancels the event through SetBubbleEvent with the document's error
 * description or the exception message. An update spans two calls: OnFormDataUpdateBefore keeps
 * the form and data in TemporaryForm and TemporaryData, and OnFormDataUpdateAfter writes the data
 * back and releases the form. A "Load" user data source is set to "0" before a load and to "1"
 * after an update. The BatchSize and BomCode user data sources are cleared after an add and before
 * an allowed delete.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Costing.CostsComparison;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostsComparison
{
    [EnableEvent("DORBEFEN_CostsComp")]
    public partial class CostsComparisonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Checks the record before it is added. If LoadToFormBeforeAdd returns false, the add is
        /// cancelled with the document's error description.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass
                .CreateDocument("", API.Core.ObjectTypes.CostsComparison) as
                ICostsComparison;

            var formCost = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while values are read; the finally block always unfreezes
                // and releases the form.
                formCost.Freeze(true);
                ((TemporaryData) as API.Core.UIUDOBean).LoadFromForm(formCost);

                if (!((TemporaryData) as API.Core.UIUDOBean).LoadToFormBeforeAdd(formCost))
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                // An exception both cancels the add and is registered and shown to the user.
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                formCost.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(formCost);
            }
        }

        /// <summary>
        /// Clears BatchSize and BomCode once the add has gone through. Errors from setting the
        /// values are ignored, and all five COM objects are released in reverse order of lookup.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formCost = businessObjectInfo.CurrentForm;
            var datasources = formCost.DataSources;
            var usds = datasources.UserDataSources;
            var usd = usds.Item("BatchSize");
            var usd2 = usds.Item("BomCode");
            try
            {
                usd.ValueEx = "";
                usd2.ValueEx = "";
            }
            catch { }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(usd2);
                Core.DI.Tools.Memory.ReleaseComObject(usd);
                Core.DI.Tools.Memory.ReleaseComObject(usds);
                Core.DI.Tools.Memory.ReleaseComObject(datasources);
                Core.DI.Tools.Memory.ReleaseComObject(formCost);
            }
        }

        /// <summary>
        /// Loads the form into TemporaryData and cancels the update when LoadToFormBeforeUpdate
        /// returns false or anything throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass
                .CreateDocument("", API.Core.ObjectTypes.CostsComparison) as
                ICostsComparison;

            // Kept in a field because OnFormDataUpdateAfter reuses this form and these data and
            // releases the form there. The Before handler releases it only when the update is cancelled.
            TemporaryForm = businessObjectInfo.CurrentForm;
            var cancelled = false;

            try
            {
                TemporaryForm.Freeze(true);

                ((TemporaryData) as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                // A false result marks the update as cancelled, so the finally block releases
                // TemporaryForm here.
                if (!(TemporaryData as API.Core.UIUDOBean).LoadToFormBeforeUpdate(
                        TemporaryForm
                        ))
                {
                    cancelled = true;
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
            }

            catch (System.Exception ex)
            {
                cancelled = true;
                SetBubbleEvent(false, ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                if (cancelled)
                    Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works on TemporaryForm and TemporaryData as left by OnFormDataUpdateBefore, not on
        /// businessObjectInfo. It writes the data back to the form, sets "Load" to "1" and releases
        /// TemporaryForm at the end.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var datasources = TemporaryForm.DataSources;
            var uds = datasources.UserDataSources;
            try
            {
                // Errors from adding "Load" are ignored; the source is then looked up by name
                // below.
                try
                {
                    uds.Add("Load",
                       SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1
                        );

                }
                catch
                {
                }

                SAPbouiCOM.UserDataSource usd;

                try
                {
                    ((TemporaryData) as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    // Unfreeze runs on both paths. An error from LoadToForm is registered but not
                    // displayed, and it does not stop "Load" from being set.
                    TemporaryForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                usd = uds.Item("Load");

                try
                {
                    // Pairs with OnFormDataLoadBefore, which sets this source to "0" before a
                    // record loads.
                    usd.ValueEx = "1";
                }
                catch (System.Exception)
                {
                }
                Core.DI.Tools.Memory.ReleaseComObject(usd);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(uds);
                Core.DI.Tools.Memory.ReleaseComObject(datasources);
                Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

            }
        }

        /// <summary>
        /// Cancels the delete with the document's error description when CanDelete returns false.
        /// Otherwise it clears BatchSize and BomCode before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass
                .CreateDocument("", API.Core.ObjectTypes.CostsComparison) as
                ICostsComparison;

            var formCost = businessObjectInfo.CurrentForm;

            try
            {
                formCost.Freeze(true);

                ((TemporaryData) as API.Core.UIUDOBean).LoadFromForm(formCost);

                if (!TemporaryData.CanDelete())
                {
                    SetBubbleEvent(false, TemporaryData.ErrorDescription);
                }
                else
                {
                    // These objects are released in the inner finally; the form itself is released
                    // by the outer one.
                    var datasources = formCost.DataSources;
                    var usds = datasources.UserDataSources;
                    var usd = usds.Item("BatchSize");
                    var usd2 = usds.Item("BomCode");
                    try
                    {
                        usd.ValueEx = "";
                        usd2.ValueEx = "";
                    }
                    catch { }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(usd2);
                        Core.DI.Tools.Memory.ReleaseComObject(usd);
                        Core.DI.Tools.Memory.ReleaseComObject(usds);
                        Core.DI.Tools.Memory.ReleaseComObject(datasources);
                    }
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                formCost.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(formCost);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Sets "Load" to "0" before a record loads. If looking up "Load" throws, the catch adds it
        /// as a short number and sets "0" there instead.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var datasources = form.DataSources;
            var uds = datasources.UserDataSources;
            try
            {
                var usds = uds.Item("Load");
                try
                {
                    usds.ValueEx = "0";
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(usds);
                }
            }
            catch
            {
                var usds = uds.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);

                try
                {
                    usds.ValueEx = "0";
                }
                catch
                {
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(usds);
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(uds);
                Core.DI.Tools.Memory.ReleaseComObject(datasources);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, reads the form into a fresh document, writes it back to the form,
        /// then locks the default batch size row through SetBatchSizeMatrix. Errors are shown but
        /// do not cancel anything.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryData = UdoFactoryClass
                .CreateDocument("", API.Core.ObjectTypes.CostsComparison) as
                ICostsComparison;

            var formCost = businessObjectInfo.CurrentForm;

            try
            {
                formCost.Freeze(true);

                ((TemporaryData) as API.Core.UIUDOBean).LoadFromForm(formCost);
                ((TemporaryData) as API.Core.UIUDOBean).LoadToForm(formCost);


                SetBatchSizeMatrix(formCost, TemporaryData);

            }
            catch (System.Exception ex)
            {
                Core.Exceptions.ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs even after an error. If the form is left in update mode after the values
                // are written, it is put back into OK mode, so a freshly loaded record does not
                // show as changed.
                if (formCost.Mode == SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    formCost.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                formCost.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(formCost);
            }
        }

        /// <summary>
        /// Limits every handler in this class to forms of type "DORBEFEN_CostsComp".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_CostsComp";
        }

        /// <summary>
        /// Makes columns 3 and 4 read-only on the matrix row of the first entry whose U_IsDefault
        /// is "Y". For example, a default at index 2 locks matrix row 3. The break stops at that
        /// entry, so a second default entry stays editable. The COM objects are released in reverse
        /// order of lookup.
        /// </summary>
        public static void SetBatchSizeMatrix(SAPbouiCOM.Form form, ICostsComparison udo)
        {
            var items = form.Items;
            var matrixHolder = items.Item("DORBEFEN_CMP1");
            var matrix = matrixHolder.Specific as SAPbouiCOM.Matrix;
            var commonSettings = matrix.CommonSetting;
            try
            {
                // Every collection entry is checked. Matrix rows are 1-based, hence i + 1.
                // With no default row, nothing is locked.
                for (int i = 0, size = udo.ExampleBatchSizes.Count; i < size; ++i)
                {
                    udo.ExampleBatchSizes.SetCurrentLine(i);
                    // Only the exact value "Y" counts as default.
                    if (udo.ExampleBatchSizes.U_IsDefault == "Y")
                    {
                        commonSettings.SetCellEditable(i + 1, 3,
                            false);
                        commonSettings.SetCellEditable(i + 1, 4,
                            false);
                        break;
                    }

                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(commonSettings);
                Core.DI.Tools.Memory.ReleaseComObject(matrix);
                Core.DI.Tools.Memory.ReleaseComObject(matrixHolder);
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }
    }
}
