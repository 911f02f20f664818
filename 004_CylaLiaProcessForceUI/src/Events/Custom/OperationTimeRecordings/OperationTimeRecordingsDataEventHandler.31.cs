/*
 * Handles form data events for the DORBEFEN_OperTimeRec form: adds are refused, updates and
 * deletes are checked first, and the form is refreshed after an update or load. Each handler
 * builds a new document through UdoFactoryClass, fills it from the form, then either checks it or
 * writes it back. The form stays frozen while this runs and is unfrozen in a finally block.
 * Failures reach the user through SetBubbleEvent(false, message), carrying the document's
 * ErrorDescription or the exception text.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationTimeRecording;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.OperationTimeRecordings
{
    [EnableEvent("DORBEFEN_OperTimeRec")]
     public class OperationTimeRecordingsDataEventHandler : ApplicationDataEvent
     {
         public OperationTimeRecordingsDataEventHandler()
         {
         }

         public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
         {
             // Every add from this form is refused at once, with no document loaded or checked.
             SetBubbleEvent(false);
         }

         public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
         {
         }

         public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
         {
             var form = businessObjectInfo.CurrentForm;

             try
             {
                 form.Freeze(true);

                 // A new document is made on each event, so no state carries over between events.
                 var udoOperRec = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                 (udoOperRec as UIUDOBean).LoadFromForm(form);

                 // When LoadToFormBeforeUpdate returns false, the update is stopped with the
                 // document's ErrorDescription. The return skips SetBubbleEvent(true), and finally
                 // still unfreezes the form.
                 if (!(udoOperRec as UIUDOBean).LoadToFormBeforeUpdate(form))
                 {
                     SetBubbleEvent(false, udoOperRec.ErrorDescription);
                     return;
                 }

                 SetBubbleEvent(true);
             }
             catch (Exception e)
             {
                 // Any exception while loading or checking also stops the update, using the
                 // exception's message.
                 SetBubbleEvent(false, e.Message);
             }
             finally
             {
                 form.Freeze(false);
             }
         }

         public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
         {
             // The form is looked up by its UID through the application, rather than read from
             // CurrentForm as the other handlers do.
             var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);

             try
             {
                 form.Freeze(true);

                 // AfterUpdate receives ActionSuccess, and LoadToForm then writes the result back
                 // to the form. There is no catch, so an exception leaves this method once finally
                 // has unfrozen the form.
                 var udoOperRec = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                 (udoOperRec as UDOBean).LoadFromForm(form);
                 (udoOperRec as UDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                 (udoOperRec as UIUDOBean).LoadToForm(form);

                 try
                 {
                     // If reading the "Load" user data source throws, the catch adds it as a short
                     // number of size 5 and then sets it to "1".
                     form.DataSources.UserDataSources.Item("Load").Value = "1";
                 }
                 catch
                 {
                     form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                     form.DataSources.UserDataSources.Item("Load").Value = "1";
                 }
             }
             finally
             {
                 form.Freeze(false);
             }
         }

         public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
         {
             var form = businessObjectInfo.CurrentForm;

             // The document is created outside the try, so an exception from the factory is not
             // caught here.
             var udoOperRec = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;

             try
             {
                 form.Freeze(true);

                 (udoOperRec as UIUDOBean).LoadFromForm(form);

                 // Only a failed CanDelete stops the delete. Otherwise the bubble flag is left
                 // untouched.
                 if (!udoOperRec.CanDelete())
                 {
                     SetBubbleEvent(false, udoOperRec.ErrorDescription);
                 }
             }
             catch (Exception e)
             {
                 SetBubbleEvent(false, e.Message);
             }
             finally
             {
                 form.Freeze(false);
             }
         }

         public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
         {
             var form = businessObjectInfo.CurrentForm;

             try
             {
                 form.Freeze(true);

                 var udoOperRec = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_OperTimeRec) as IOperationTimeRecording;
                 (udoOperRec as UIUDOBean).LoadFromForm(form);
                 (udoOperRec as UIUDOBean).LoadToForm(form);
             }
             catch (Exception e)
             {
                 // A failure while reloading the form is reported through SetBubbleEvent with the
                 // exception message.
                 SetBubbleEvent(false, e.Message);
             }
             finally
             {
                 form.Freeze(false);
             }
         }

         public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
         {
             // Only the form type "DORBEFEN_OperTimeRec" is handled; the match is exact and
             // case-sensitive.
             return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OperTimeRec");
         }
     }
 }
