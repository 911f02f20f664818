/*
 * Runs the document logic for inspection-reading forms when the form's data is added, updated,
 * deleted or loaded. Each Before handler stores the current form and a new inspection-reading
 * document in fields, freezes the form, copies the form's data into the document and lets the
 * document act on it. The matching After handler reuses those fields: it reports whether the
 * action succeeded, then unfreezes and releases the form. A Before call must therefore come before
 * its After call. The load handler works only with its own locals.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI;
using CylaLia.Core.DI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    /// <summary>
    /// Binds this data-event handler to the inspection-reading form type, which HandleEvent checks
    /// again for each event.
    /// </summary>
    [Core.UI.Attributes.EnableEvent("DORBEFEN_InspRead")]
    class InspectionReadingDataEventHandler : Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Form and document kept between a Before handler and its After handler, which frees the
        /// form once it has used it.
        /// </summary>
        private SAPbouiCOM.Form TemporaryForm;
        private IInspectionReading TemporaryUdo;

        public InspectionReadingDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form stays frozen from here until the matching After handler unfreezes it,
                // unless loading fails, in which case it is unfrozen and released straight away.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is made for each action, so nothing from an earlier add, update
                // or delete carries over into this one.
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFBInspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    // Writes values from the document back onto the form before the add goes
                    // ahead, while the form is still frozen.
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    // Because loading failed, the handler has already unfrozen and released the
                    // form, and it sets bubble event to false with the exception message so the
                    // add does not go ahead.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The document gets the success flag so it can act on a failed add as well as
                    // a successful one. Its errors are shown to the user rather than thrown, so
                    // the finally block below always runs.
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Undoes the freeze from OnFormDataAddBefore and frees the form stored there.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as OnFormDataAddBefore, but the document prepares the form for an
        /// update instead of an add.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFBInspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    // After the update, the document's data is written back onto the form.
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    DataSource source = TemporaryForm.DataSources;
                    UserDataSources userSources = source.UserDataSources;
                    UserDataSource ds;
                    try
                    {
                        try
                        {
                            // Item throws when no user data source named "Load" exists, so the
                            // catch below creates one and sets the same value.
                            ds = userSources.Item("Load");
                            try
                            {
                                ds.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(ds);
                            }
                        }
                        catch
                        {
                            // Creates "Load" as a short number with size 5, then gives it the same
                            // value as the branch above.
                            ds = userSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                ds.ValueEx = "3";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(ds);
                            }
                        }
                    }
                    finally
                    {
                        // The data-source collections are COM objects too and are released whether
                        // or not setting the value worked.
                        Memory.ReleaseComObject(userSources);
                        Memory.ReleaseComObject(source);
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // Undoes the freeze from OnFormDataUpdateBefore and frees the stored form,
                    // even when AfterUpdate or the data-source step failed.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFBInspectionReading);
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    // Unlike add and update, the form is read here without a second argument, only
                    // so that CanDelete can decide.
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        // Sets bubble event to false when CanDelete returns false, using the
                        // document's own error description as the message.
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }


                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    // Unlike add and update, this handler always unfreezes the form itself, so the
                    // delete After handler unfreezes a form that is already unfrozen. A cancelled
                    // delete has no After handler, so the form is released here.
                    TemporaryForm.Freeze(false);
                    // When the delete goes on, the form is not released here, because
                    // OnFormDataDeleteAfter still needs it.
                    if (cancelled)
                    {
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        public override void OnFormDataDeleteAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Uses the document loaded in OnFormDataDeleteBefore, so its state matches the
                    // record the user deleted.
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        public override void OnFormDataLoadAfter(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Locals with the same names hide the fields, so a load cannot replace the form and
            // document held between another action's Before and After handlers.
            SAPbouiCOM.Form TemporaryForm = null;
            API.Documents.PlantMaintenance.InspectionReading.IInspectionReading TemporaryUdo = null;
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PFBInspectionReading);
                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    TemporaryUdo.LoadToFormAfterLoad(TemporaryForm);
                    // A static method of the document class sets up the form's controls from the
                    // loaded document.
                    API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(TemporaryForm, TemporaryUdo);
                    // Writing the loaded values onto the form can mark it as changed. Setting OK
                    // mode clears that, but a form opened in view mode keeps its mode.
                    if (TemporaryForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        TemporaryForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
                }
                finally
                {
                    // The load has no later handler, so this one frees its form itself after
                    // unfreezing it.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        /// <summary>
        /// Only events from forms of type "DORBEFEN_InspRead" are handled, which matches the form type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead");
        }
    }
}
