/*
 * Handles form data events for the plant maintenance material list form. Before an add, update or
 * delete, it captures the form and a new material list document from the factory, freezes the form
 * and loads the document from it. The matching after event passes ActionSuccess to the document,
 * unfreezes the form and releases it. TemporaryForm and TemporaryUdo carry state from each before
 * event to its after event, so each after handler relies on its before handler having run first.
 * The load handler works alone with a local document.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// Each before handler overwrites TemporaryForm and TemporaryUdo. One before and after pair
    /// must therefore finish before the next before event starts, or the after handler would act on
    /// the newer form and document.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {

        }

        #region Add

        /// <summary>
        /// Prepares an add. On success the form is left frozen here and is unfrozen only in
        /// OnFormDataAddAfter. LoadToFormBeforeAdd is then called with the same form.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Initialize

                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.mtPlantMaintenanceMaterialList);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception e) 
                {

                    // On failure the freeze is undone and the form released at once. False and the
                    // exception message go to SetBubbleEvent, so the error is reported rather than
                    // thrown. TemporaryForm still refers to the released object afterwards.
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, e.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

                #endregion
            }
            catch (Exception e)
            {
                // A bare throw rethrows the exception unchanged and keeps its original stack
                // trace.
                throw;
            }
        }

        /// <summary>
        /// Finishes the add using the TemporaryUdo created in OnFormDataAddBefore. ActionSuccess
        /// tells AfterAdd whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Finalize
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    // Errors from AfterAdd are registered and shown instead of propagating. The
                    // finally block therefore still runs its cleanup.
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {

                    // Ends the freeze begun in the before event and releases the form captured
                    // there, whether or not AfterAdd failed.
                    TemporaryForm.Freeze(false);
                    
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
                #endregion
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion

        #region Update

        /// <summary>
        /// Mirrors the add preparation but calls LoadToFormBeforeUpdate. The form likewise stays
        /// frozen until OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Initialize
                
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.mtPlantMaintenanceMaterialList);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception e) 
                {
                    TemporaryForm.Freeze(false);
                    this.SetBubbleEvent(false, e.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
                #endregion
            }
            catch (Exception e)
            {
                throw;
            }

        }

        /// <summary>
        /// After AfterUpdate, the document is loaded back onto the form and the form's "Load" user
        /// data source is set to 1.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Finalize
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                    SAPbouiCOM.DataSource dataSources = TemporaryForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                    try
                    {
                        try
                        {
                            // Item throws when the form has no "Load" source. The catch below then
                            // adds it as a short number of size 5 and sets the same value, so in
                            // both cases Load ends as "1".
                            SAPbouiCOM.UserDataSource loadSource = userDataSources.Item("Load");
                            try
                            {
                                loadSource.ValueEx = "1";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(loadSource);
                            }
                        }
                        catch
                        {
                            SAPbouiCOM.UserDataSource addedSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                addedSource.ValueEx = "1";
                            }
                            finally
                            {
                                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(addedSource);
                            }
                        }
                    }
                    finally
                    {
                        // The collections are released after the individual sources taken from
                        // them, in reverse order of acquisition.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {

                    TemporaryForm.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
                #endregion
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion

        #region Delete

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Initialize
                TemporaryForm = businessObjectInfo.CurrentForm;

                TemporaryUdo =
                    UdoFactoryClass.CreateDocument("", ObjectTypes.mtPlantMaintenanceMaterialList);

                // cannotDelete decides who releases the form. If the delete is refused or an
                // exception occurs, the form is released here; otherwise it stays in TemporaryForm
                // for OnFormDataDeleteAfter.
                bool cannotDelete = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // CanDelete vetoes the delete, and the translated message includes the
                    // document Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cannotDelete = true;
                        this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry",
                                                                                    TemporaryUdo.Code));
                    }
                        
                }
                catch (Exception e) 
                {
                    cannotDelete = true;
                    this.SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    // Unlike add and update, the freeze is lifted here on every path, so the form
                    // is not frozen between the before and after delete events.
                    TemporaryForm.Freeze(false);
                    if (cannotDelete)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }

                #endregion
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Passes the delete outcome to the TemporaryUdo loaded in OnFormDataDeleteBefore, then
        /// calls Freeze(false) and releases the form that the before event kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                #region Finalize
                
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e) 
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                
                }
                finally
                {

                    TemporaryForm.Freeze(false);
                    
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
                
                #endregion
            }
            catch (Exception e)
            {
                throw;
            }

        }

        #endregion

        /// <summary>
        /// Uses a local document rather than TemporaryUdo, so a load does not replace the state
        /// held for a pending add, update or delete.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;

                IMaterialList tmpUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.mtPlantMaintenanceMaterialList);

                try
                {
                    form.Freeze(true);
                    tmpUdo.LoadFromForm(form);
                    tmpUdo.LoadToFormAfterLoad(form);

                    // A form not in view mode is put into OK mode after loading, while a form in
                    // view mode keeps its mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    // Code controls are set only when the loaded document has a Code. Any error
                    // from SetCodeControl is swallowed, so it neither stops the load nor reaches
                    // the error display.
                    if (!string.IsNullOrEmpty(tmpUdo.Code))
                    {
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");

                        }
                        catch
                        {

                        }
                    }
                }
                catch (Exception e)
                {

                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {

                    form.Freeze(false);
                    
                    // The form taken from businessObjectInfo is unfrozen and released on every
                    // path, including after a displayed error.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

            }
            catch(Exception ex)
            {
                throw;
            }
            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_MatList form type is handled, the same type named in the EnableEvent
            // attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }



    }
}
