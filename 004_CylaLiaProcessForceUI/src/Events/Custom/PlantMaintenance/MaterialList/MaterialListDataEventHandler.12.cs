/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_MatList by mirroring each
 * add, update and delete through a material list document object created by the UDO factory. Each
 * Before handler stores the current form and a new document in the inherited TemporaryForm and
 * TemporaryUdo fields, freezes the form and loads the document from it. The matching After handler
 * reuses those fields, passes the action's success flag to the document, then unfreezes and
 * releases the form. When loading or a check fails, the Before handler cancels the event with
 * SetBubbleEvent(false, message). The load handler uses only local variables.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList;
using CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Windows.Forms;
using SAPForm = SAPbouiCOM.Form;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.MaterialList
{
	[EnableEvent(("DORBEFEN_MatList"))]
	class MaterialListDataEventHandler : ApplicationDataEvent	
	{
		public MaterialListDataEventHandler()
			: base()
		{
		}
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and document go into shared fields because OnFormDataAddAfter reads them,
            // so that handler relies on this method having run first for the same add.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.oMaterialList);
            try
            {
                // On success the form stays frozen here and is unfrozen and released only in
                // OnFormDataAddAfter.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (Exception e)
            {
                // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                // ...) stops the add with the exception's message.
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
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
                // Runs whether or not AfterAdd throws, which ends the freeze begun in
                // OnFormDataAddBefore.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // As with add, the fields set here are the ones OnFormDataUpdateAfter reads, and the
            // form stays frozen until that handler runs.
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.oMaterialList);
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (Exception e)
            {
                TemporaryForm.Freeze(false);
                SetBubbleEvent(false, e.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // AfterUpdate receives ActionSuccess first, and only then is the form reloaded from
            // the document.
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // Sets the user data source Load to 1. The catch treats any failure of Item as a
                // missing source and adds one as a short number of size 5 before setting the same
                // value.
                var dss = TemporaryForm.DataSources;
                var uds = dss.UserDataSources;
                try
                {
                    var us = uds.Item("Load");
                    us.ValueEx = "1";
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                }
                catch
                {
                    var us = uds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    us.ValueEx = "1";
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(us);
                }
                finally
                {
                    // The collection wrappers are released on every path, including when Add in
                    // the catch also throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dss);
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm;
            TemporaryUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.oMaterialList);
            // cancelled decides whether the form is released now. When the delete goes ahead, the
            // form is kept for OnFormDataDeleteAfter, which releases it.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    cancelled = true;
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_MaterialList_CannotDeleteThisEntry", TemporaryUdo.Code));
                    // The return still runs the finally block, so the form is unfrozen and
                    // released.
                    return;
                }
            }
            catch (Exception e)
            {
                cancelled = true;
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                // Unlike the add and update paths, the freeze ends here even when the delete goes
                // ahead.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form that OnFormDataDeleteBefore kept because the delete was not
                // cancelled.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses locals rather than the shared fields, so it does not change the state that a
            // pending Before/After pair depends on.
            var Form = businessObjectInfo.CurrentForm;
            var docUdo = (IMaterialList)UdoFactoryClass.CreateDocument("", ObjectTypes.oMaterialList);
            try
            {
                Form.Freeze(true);
                (docUdo as UIUDOBean).LoadFromForm(Form);
                (docUdo as UIUDOBean).LoadToFormAfterLoad(Form);
                // Any mode other than view, for example add or update, is reset to OK after
                // loading.
                if (Form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    Form.Mode = BoFormMode.fm_OK_MODE;
                }
                // SetCodeControl runs only for a document with a nonempty Code, and any exception
                // it throws is swallowed so that the load still completes.
                if (!string.IsNullOrEmpty(docUdo.Code))
                {
                    try
                    {
                        PlantMaintenanceTools.SetCodeControl(Form, "CodeTbx", "DescTbx");
                    }
                    catch
                    { }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                Form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Filters by form type, so this handler's methods apply only to DORBEFEN_MatList
            // forms.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MatList";
        }
	}
}
