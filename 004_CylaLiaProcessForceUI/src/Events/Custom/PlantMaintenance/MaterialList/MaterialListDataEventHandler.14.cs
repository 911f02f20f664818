/*
 * Handles the add, update, delete and load data events of the DORBEFEN_MatList form by moving
 * values between the SAP Business One UI form and a material list document built by
 * UdoFactoryClass. Each Before handler stores the current form and a fresh document in the shared
 * TemporaryForm and TemporaryUdo fields, freezes the form and loads it into the document. The
 * matching After handler reuses those fields, runs the document's after-action logic, then
 * unfreezes and releases the form, so a Before call must precede its After call on the same
 * instance. Load-after uses only local variables and shares no state. Failures in Before handlers
 * cancel the action through SetBubbleEvent; failures in After handlers are logged and shown.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.API.Exceptions;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
    [EnableEvent("DORBEFEN_MatList")]
    partial class MaterialListDataEventHandler : ApplicationDataEvent
    {
        public MaterialListDataEventHandler()
        {
        }

        /// <summary>
        /// Copies the form into a new document, drawing the next code (nextCode: true), then lets
        /// the document write its prepared values back before SAP adds the record. On success the
        /// form stays frozen and held until OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {          

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

            try
            {
                TemporaryForm.Freeze(true);
                            
                (TemporaryUdo as UIUDOBean).LoadFromForm(form: TemporaryForm, nextCode: true);                
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form: TemporaryForm);
            }
            catch(Exception exc)
            {
                // On any failure the add is cancelled with the exception text, and the form is
                // unfrozen and released here instead.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }   
        }
        /// <summary>
        /// ActionSuccess is passed on, so the document runs its after-add step whether the add
        /// succeeded or failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {          

            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch(Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Runs even when AfterAdd throws, so the form frozen in OnFormDataAddBefore is
                // never left frozen.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }        
        }

        /// <summary>
        /// Same sequence as the add path, but uses the document's before-update step to prepare the
        /// form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {            
            
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(form: TemporaryForm, nextCode: true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(form: TemporaryForm);

            }
            catch (Exception exc)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, exc.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// After the update, the document refreshes the form from its own state, and the form's
        /// "Load" user data source is set to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {            

            try
            {                
                (TemporaryUdo as UIUDOBean).AfterUpdate(actionSuccess: businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(form: TemporaryForm);
                SAPbouiCOM.DataSource dats;
                dats = TemporaryForm.DataSources;
                SAPbouiCOM.UserDataSources udses;
                udses = dats.UserDataSources;
                SAPbouiCOM.UserDataSource uds1;
                SAPbouiCOM.UserDataSource uds2;
                // Item throws when the form has no "Load" data source yet; the catch then creates
                // it as a short number of length 5 and sets the same value.
                try
                {
                    uds1 = udses.Item("Load");
                    try
                    {
                        uds1.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds1);
                    }
                }
                catch
                {
                    uds2 = udses.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        uds2.ValueEx = "1";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds2);
                    }
                }
                finally
                {
                    // Both collections are released whichever branch ran.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(udses);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dats);
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Unfreezes the form frozen in OnFormDataUpdateBefore and releases the stored
                // form, even when the update logic threw.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Loads the form without drawing a new code and asks the document whether this entry may
        /// be deleted. A refusal or an exception cancels the delete with a message that names the
        /// entry's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {            

            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

            bool cannotDelete = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(form: TemporaryForm);

                if (TemporaryUdo.CanDelete() == false)
                {
                    cannotDelete = true;
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", new object[] { TemporaryUdo.Code }));
                }
            }
            catch (Exception exc)
            {                
                cannotDelete = true;
                SetBubbleEvent(false, exc.Message);

            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is unfrozen in both cases but released only when the delete is
                // cancelled; otherwise TemporaryForm is kept for OnFormDataDeleteAfter, which
                // releases it.
                if (cannotDelete)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);

            }
                
        }

        /// <summary>
        /// Gives the document the delete result and then releases the form held since
        /// OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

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
        }

        /// <summary>
        /// Rebuilds a document from the freshly loaded form and lets it write its after-load values
        /// back. Uses local variables only, so it does not disturb a pending Before/After pair.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            SAPbouiCOM.Form frm;
            frm = businessObjectInfo.CurrentForm;
            IMaterialList udo;
            udo = UdoFactoryClass.CreateDocument("", ObjectTypes.MaterialList);

            try
            {
                frm.Freeze(true);

                (udo as UIUDOBean).LoadFromForm(form: frm);

                (udo as UIUDOBean).LoadToFormAfterLoad(form: frm);

                // Any mode other than view mode is reset to OK mode once the record is loaded.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                
                // The code controls are set only for a record that has a Code; errors from
                // SetCodeControl are ignored, so they never abort the load.
                if(string.IsNullOrEmpty(udo.Code) == false)
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(frm, "CodeTbx", "DescTbx");
                    }
                    catch
                    { }
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // Unfreezes and releases the local form on every path.
                frm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frm);
            }
        }


        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_MatList reach these handlers; this matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }

    }
}
