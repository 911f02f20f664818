/*
 * Drives the Material List document form through its add, update, delete and load data events,
 * passing the form's data to a material list object built by the UDO factory. Each Before handler
 * for add, update and delete stores the current form and a new material list in TemporaryForm and
 * TemporaryUdo, freezes the form and loads it from the form. The matching After handler then
 * reuses both, unfreezes the form and releases it, so each After handler relies on its Before
 * handler having run first on the same form. Load-after works only on local objects, and
 * HandleEvent limits all of this to forms whose type is DORBEFEN_MatList.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : ApplicationDataEvent
    {

        public MaterialListDataEventHandler()
        {
        }

        /// <summary>
        /// Freezes the form, reads its values into a new material list and lets that list write
        /// back to the form before the add. On success the form stays frozen and held in
        /// TemporaryForm until OnFormDataAddAfter. On failure the form is unfrozen and released,
        /// and SetBubbleEvent(false, ...) cancels the add with the exception message, as a false
        /// bubble flag does in SAP Business One.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(ObjectCode, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPlantMaintenance_MaterialList);

                try
                {
                    TemporaryForm.Freeze(true);
                    // Required fields are not enforced on this read, so a partly filled form can
                    // still be loaded.
                    TemporaryUdo.LoadFromForm(TemporaryForm, ignoreRequiredFields: true);
                    TemporaryUdo.LoadToFormBeforeAdd(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Passes the add outcome to the list stored by OnFormDataAddBefore. Errors are shown to
        /// the user instead of thrown, and the finally block always unfreezes and releases the
        /// form, ending the pair started in the Before handler.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);

                    //Clean Up COM object TemporaryForm
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the add handler, but the list writes back through
        /// LoadToFormBeforeUpdate. Unless loading fails, the form stays frozen and held until
        /// OnFormDataUpdateAfter.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(ObjectCode, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPlantMaintenance_MaterialList);

                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm, ignoreRequiredFields: true);
                    TemporaryUdo.LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ex)
                {
                    TemporaryForm.Freeze(false);
                    SetBubbleEvent(false, ex.Message);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After the update outcome is reported to the list, the list's data is loaded back into
        /// the form and the user data source "Load" is set to "1".
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
                    TemporaryUdo.LoadToForm(TemporaryForm);
                    var dataSources = TemporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        // If this lookup of "Load" throws, for example because the form has no
                        // such source yet, control moves to the catch below.
                        var loadUDS = userDataSources.Item("Load");
                        try
                        {
                            loadUDS.ValueEx = "1";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(loadUDS);
                        }
                    }
                    catch
                    {
                        // Creates the "Load" source as a short number of size 5 and sets it the
                        // same way, so the flag ends up as "1" on both paths.
                        var userDataSource = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        {
                            userDataSource.ValueEx = "1";
                        }

                        finally
                        {
                            Memory.ReleaseComObject(userDataSource);
                        }
                    }
                    finally
                    {
                        // Both collections are released whichever branch ran.
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }



                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);

                    //Clean Up COM object TemporaryForm
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the form without the ignoreRequiredFields flag and asks the list whether it can be
        /// deleted. A refusal or an exception sets cancelled and cancels the delete with a message.
        /// For a refusal, the message is the translated text keyed
        /// DORBEFEN_MaterialList_CannotDeleteThisEntry with the list's Code.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool cancelled = false;
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument(ObjectCode, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPlantMaintenance_MaterialList);

                try
                {
                    TemporaryForm.Freeze(true);
                    TemporaryUdo.LoadFromForm(TemporaryForm);
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                    }
                }
                catch (Exception ex)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // The form is unfrozen either way but released only when cancelled, because a
                    // delete that goes ahead still needs TemporaryForm in OnFormDataDeleteAfter.
                    TemporaryForm.Freeze(false);
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Reports the delete outcome to the list created in OnFormDataDeleteBefore. Errors are
        /// displayed, and the form is always unfrozen and released.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    TemporaryUdo.AfterDelete(businessObjectInfo.ActionSuccess);

                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    TemporaryForm.Freeze(false);

                    //Clean Up COM object TemporaryForm
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Uses a local form and list rather than the shared fields, so it does not depend on a
        /// Before handler. The form is unfrozen and released in this method's own finally block.
        /// </summary>
        [ExtremelyVerbose]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var newMaterialList = (IMaterialList)UdoFactoryClass.CreateDocument(ObjectCode, CylaLia.ProcessForce.API.Core.ObjectTypes.pfPlantMaintenance_MaterialList);

                try
                {
                    form.Freeze(true);
                    newMaterialList.LoadFromForm(form);
                    newMaterialList.LoadToFormAfterLoad(form);

                    // A form not in view mode is put in OK mode, so the data just loaded is not
                    // treated as unsaved edits.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    // The code control is set up only for a list that has a Code. Any failure
                    // there is ignored so it does not stop the rest of the load.
                    if (!string.IsNullOrEmpty(newMaterialList.Code))
                    {
                        try
                        {
                            PlantMaintenanceTools.SetCodeControl(form, "CodeTbx", "DescTbx");
                        }
                        catch { }
                    }
                }
                catch (Exception ex)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);

                    //Clean Up COM object form
                    Memory.ReleaseComObject(form);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }

        [ExtremelyVerbose]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_MatList are handled; all others are passed
                // by.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
            }
            catch (Exception) {
        
                throw;
            }
        }
    }
}
