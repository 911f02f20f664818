/*
 * Handles data events of the vehicle inspection group form: before add, update and delete, and
 * after load. Each handler gets a new group object from UdoFactoryClass, fills it from the form
 * with LoadFromForm, then calls one step whose result, passed to SetBubbleEvent, decides whether
 * the action goes ahead. No state is kept between events, because every call builds its own
 * object. HandleEvent restricts processing to forms of one exact form type.
 */
using System;
using System.Data.SqlClient;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.Core.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionGroup
{
    using CylaLia.Core.Helpers.SQLQueryHelpers;
    using CylaLia.Core.ImportExportToXML.ClientHandling;
    using CylaLia.Core.UI.Attributes;
	using CylaLia.ProcessForce.API.Core.Factory;
	using CylaLia.ProcessForce.API.Core.Services;
	using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspection;
	using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionGroup;
	using CylaLia.ProcessForce.API.Services;

	[EnableEvent("DORBEFEN_VehInspGrp")]
    public class VehicleInspectionGroupDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			IVehicleInspectionGroup udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oVehicleInspectionGroup) as IVehicleInspectionGroup;
                        
            ((UIUDOBean)udoObject).LoadFromForm(form);

            // LoadFromForm runs before this try, so only exceptions from LoadToFormBeforeAdd
            // become the status bar message here.
            try
            {
				// The boolean returned by LoadToFormBeforeAdd is passed straight to
				// SetBubbleEvent, so false stops the add without any message from this handler.
				this.SetBubbleEvent(((UIUDOBean)udoObject).LoadToFormBeforeAdd(form));
				
            }
            catch (Exception e)
            {
                // An exception here shows a status bar message and cancels the add.
                ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_AddError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                this.SetBubbleEvent(false);
            }            
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
			IVehicleInspectionGroup udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oVehicleInspectionGroup) as IVehicleInspectionGroup;

			((UIUDOBean)udoObject).LoadFromForm(form);

			try
			{
				// Same pattern as add: a false result from LoadToFormBeforeUpdate cancels the
				// update silently.
				this.SetBubbleEvent(((UIUDOBean)udoObject).LoadToFormBeforeUpdate(form));				
			}
			catch (Exception e)
			{
				// As with add, a failure is reported on the status bar and cancels the update.
				ConnectionHolder.Application.StatusBar.SetText(string.Format("{0}: {1}", Translation.GetTranslatedMessage("DORBEFEN_UpdateError"), e.Message), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				this.SetBubbleEvent(false);
			}
		}

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			// Unlike the other handlers, this one takes the application's active form rather than
			// businessObjectInfo.CurrentForm.
			SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

            IVehicleInspectionGroup udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oVehicleInspectionGroup);

            try
            {
                // The form stays frozen while the object is read, and the finally block unfreezes
                // it on every path, including the early return after an exception.
                form.Freeze(true);
                ((UIUDOBean)udoObject).LoadFromForm(form);

                // When CanDelete returns false, the delete is cancelled and the user sees the
                // translated message.
                if (!udoObject.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));                    
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the delete, and its own message is shown.
                this.SetBubbleEvent(false, e.Message);
                return;
            }
            finally
            {
                form.Freeze(false);                 
            }             
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

			IVehicleInspectionGroup udoObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oVehicleInspectionGroup) as IVehicleInspectionGroup;
            
            ((UIUDOBean)udoObject).LoadFromForm(form);         
            ((UIUDOBean)udoObject).LoadToFormAfterLoad(form);

            // Writing data back to the form can change its mode, so it is set to OK unless the
            // form is in view mode, which is left as it is.
            if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;                  
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and it uses the same form type string
            // that is given to the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspGrp";
        }		
	}
}
