/*
 * Handles the data events of the Inspection Reading form through a document object made by
 * UdoFactoryClass. Each add, update or delete runs as a pair of calls that share state. The Before
 * handler stores the form in TemporaryForm and a new document in TemporaryUdo, freezes the form
 * and loads the form's data into the document. The matching After handler passes ActionSuccess to
 * that same document, then unfreezes and releases the form, so it depends on its Before handler
 * having run first. The load handler keeps its form and document in locals and shares no state.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Attributes;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.InspectionReading
{
    [EnableEvent("DORBEFEN_InspRead")]
    internal partial class InspectionReadingDataEventHandler : ApplicationDataEvent
    {

        public InspectionReadingDataEventHandler() : base() { }
        /// <summary>
        /// Builds the document from the form and lets it act on the form before the add. If it
        /// succeeds, the form stays frozen and held in TemporaryForm, and OnFormDataAddAfter
        /// unfreezes and releases it.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.TemporaryForm = businessObjectInfo.CurrentForm;
                // A new document is made for every add, so nothing from an earlier event carries
                // over into this one.
                this.TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                {
                    // The form is frozen before the data is read and written back, and stays
                    // frozen until the After handler or the catch below unfreezes it.
                    this.TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    // On failure nothing in the After handler runs for this form, so the form is
                    // unfrozen and released here and SetBubbleEvent(false, ...) is called with the
                    // exception message.
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch
            {
                // Rethrows the exception unchanged; the other outer catch blocks in this class do
                // the same.
                throw;
            }
        }
        /// <summary>
        /// Uses the document stored by OnFormDataAddBefore. Errors are registered and displayed
        /// rather than thrown. The finally block always unfreezes and releases the form, even when
        /// ActionSuccess is false.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Follows the same pattern as OnFormDataAddBefore, but calls LoadToFormBeforeUpdate. On
        /// success it leaves the form frozen for OnFormDataUpdateAfter.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);

                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm,true);
                    (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                   
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Passes ActionSuccess to the stored document, loads the document back into the form, and
        /// sets the "Load" user data source to "3".
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    
                    (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                    // The COM wrappers for DataSources and UserDataSources are kept in locals so
                    // the finally block below can release them.
                    Form xform = TemporaryForm;

                    var ds = xform.DataSources;
                    var uds = ds.UserDataSources;
                    // If looking up "Load" or setting its value throws, the catch path adds a new
                    // short-number data source named "Load" with length 5 and sets that one
                    // instead.
                    try
                    {
                        var item = uds.Item("Load");
                        try
                        {
                            item.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(item);
                        }
                    }
                    catch
                    {
                        var item = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            item.ValueEx = "3";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(item);
                        }
                    }
                    finally
                    {
                        // These run on both paths. TemporaryForm itself is not released here,
                        // because the outer finally releases it.
                        Memory.ReleaseComObject(uds);
                        Memory.ReleaseComObject(ds);
                    }


                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Lets the document cancel the delete through CanDelete, using its ErrorDescription as the
        /// message.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                // Records whether the delete was refused so the finally block knows who owns
                // TemporaryForm.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                    // A false result from CanDelete is handled the same way as an exception:
                    // SetBubbleEvent is called with false and the error text.
                    if(!TemporaryUdo.CanDelete())
                    {
                        SetBubbleEvent(false, TemporaryUdo.ErrorDescription);
                        cancelled = true;
                    }                 
                }
                catch(Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    cancelled = true;
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // Unlike add and update, the form is unfrozen here on every path. It is
                    // released only when the delete is refused. Otherwise it stays in
                    // TemporaryForm for OnFormDataDeleteAfter to release.
                    if (cancelled)
                    {
                        Memory.ReleaseComObject(TemporaryForm);
                    }
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Finishes the delete through the document stored by OnFormDataDeleteBefore. The finally
        /// block calls Freeze(false) again and releases the form.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch(Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    this.TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(this.TemporaryForm);
                }
            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// Runs on its own without the shared fields. It fills a fresh document from the loaded
        /// form, writes the document back, applies UISetFormControls, and always unfreezes and
        /// releases the form in the finally block.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IInspectionReading udo = UdoFactoryClass.CreateDocument("", ObjectTypes.InspectionReading);
                try
                { 
                    form.Freeze(true);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);

                    // The class name is written out in full because this namespace also ends in
                    // InspectionReading.
                    global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.InspectionReading.InspectionReading.UISetFormControls(form, udo);

                    
                    // Any mode other than view mode is reset to OK mode after the controls are
                    // set. View mode is left unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }


                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }

            }
            catch
            {
                throw;
            }
        }
        /// <summary>
        /// The other handlers in this class run only for events where this returns true, that is,
        /// where FormTypeEx equals "DORBEFEN_InspRead".
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type "DORBEFEN_InspRead" are handled, which matches the type named in
                // the EnableEvent attribute.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_InspRead";
            }
            catch
            {
                throw;
            }
        }
    }
}
