/*
 * Runs the data-event steps for the material list form: each Before handler takes the current
 * form, builds a material list object through the factory, fills it from the form and lets it
 * adjust the form before the action. The form and object are kept in the inherited TemporaryForm
 * and TemporaryUdo fields, so each After handler depends on its Before handler having run first.
 * The form stays frozen from a successful Before until the matching After, whose finally block
 * unfreezes and releases it. The load handler is the exception: it uses locals and does all its
 * work in one call.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    /// <summary>
    /// Registered for the "DORBEFEN_MatList" form type; HandleEvent applies the same string, so the
    /// two must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_MatList")]
    internal class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler() : base()
        {
        }

        /// <summary>
        /// LoadFromForm is called with true here, then LoadToFormBeforeAdd writes values back into
        /// the form before the add goes ahead. When these succeed, the form stays frozen on
        /// purpose.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new object is made on every Before call, replacing the one from the previous
                // event, so the object seen by the After handler is always the one from the latest
                // Before.
                TemporaryUdo = UdoFactoryClass.CreateDocument("",
                    ObjectTypes.ListMaterial);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // Unfreezes and releases here because vetoing the event may mean the After
                    // handler, which normally unfreezes and releases, does not run.
                    TemporaryForm.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                    // Passing false to SetBubbleEvent vetoes the add and shows the exception
                    // message.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception E)
            {
                // Exceptions from reading the form or from the factory are rethrown unchanged, so
                // the form is neither unfrozen nor released on that path.
                throw;
            }
        }

        /// <summary>
        /// ActionSuccess is passed through so the object can tell a completed add from a failed
        /// one. The finally block unfreezes and releases the form even when AfterAdd throws.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception E)
            {
                ExceptionHandler.RegisterErrorAndDisplay(E.Message, doCalstackSupport: true, exception: E);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("",
                    ObjectTypes.ListMaterial);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // Matches the add path: unfreeze, veto with the message, then release, because
                    // the After handler may not run.
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// After the object handles the update result, its values are loaded back into the form,
        /// and the "Load" user data source is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);

                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);

                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
                try
                {
                    try
                    {
                        // Item throws when the form has no "Load" data source yet, so the catch
                        // below creates it. Any other failure inside this block also leads to that
                        // Add.
                        var cf_Load = userDataSources.Item("Load");
                        try
                        {
                            cf_Load.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cf_Load);
                        }
                    }
                    catch
                    {
                        // The data source is created as a short number of length 5 and then given
                        // the same value "1".
                        var cf_Load = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            cf_Load.ValueEx = "1";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cf_Load);
                        }
                    }
                }
                finally
                {
                    // The user data source collection is released before the DataSources object it
                    // came from.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception E)
            {
                ExceptionHandler.RegisterErrorAndDisplay(E.Message, doCalstackSupport: true, exception: E);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// cancelled records whether this handler vetoed the delete, because that decides who
        /// releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool cancelled = false;
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("",
                    ObjectTypes.ListMaterial);
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);

                    // If CanDelete returns false, the delete is vetoed with a translated message
                    // that includes the entry's Code.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false,
                            Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry",
                                TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // The form is unfrozen on every path, unlike add and update. It is released
                    // here only on a veto; otherwise OnFormDataDeleteAfter still needs
                    // TemporaryForm and releases it there.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        /// <summary>
        /// OnFormDataDeleteAfter calls Freeze(false) again on a form that is already unfrozen, then
        /// releases the reference kept by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception E)
            {
                ExceptionHandler.RegisterErrorAndDisplay(E.Message, doCalstackSupport: true, exception: E);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one uses locals, so its form and object never replace
        /// the fields shared by the Before and After pairs.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var Form = businessObjectInfo.CurrentForm;
                IMaterialList PlannigEmployee = UdoFactoryClass.CreateDocument("",
                    ObjectTypes.ListMaterial);
                try
                {
                    Form.Freeze(true);
                    (PlannigEmployee as UIUDOBean).LoadFromForm(Form);

                    (PlannigEmployee as UIUDOBean).LoadToFormAfterLoad(Form);

                    // Any mode other than view mode is set to OK mode after the values from
                    // LoadToFormAfterLoad are written; view mode is left unchanged.
                    if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    // SetCodeControl runs only for an entry that has a Code, and any failure in it
                    // is ignored so the rest of the load still completes.
                    if (!string.IsNullOrEmpty(PlannigEmployee.Code))
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(Form, "CodeTbx", "DescTbx");
                        }
                        catch
                        {

                        }
                }
                catch (Exception E)
                {

                    ExceptionHandler.RegisterErrorAndDisplay(E.Message, doCalstackSupport: true, exception: E);
                }
                finally
                {
                    Form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
                }
            }
            catch (Exception E)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals "DORBEFEN_MatList" reach the handlers
            // above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
    }
}
