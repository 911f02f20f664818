/*
 * Handles SAP Business One form data events for the DORBEFEN_ItemClass form through an item
 * classification document object. Most handlers create a new object, freeze the form, copy the
 * form's values into the object, and let the object check or rewrite the form. Before-events pass
 * a true or false flag with a message to SetBubbleEvent, and a false result carries the object's
 * error text or the exception message. After-events clear or reload form data. HandleEvent limits
 * all of this to the one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent 
    {
        public ItemClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This takes the application's active form, not the form named by
            // businessObjectInfo.FormUID as the update-after handler does.
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                // Freezing stops redraws while the object reads and writes fields, and the finally
                // block unfreezes the form even when an exception is thrown.
                form.Freeze(true);

                // An empty key gives a fresh object, which is then filled from the form rather
                // than read from the database.
                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);

                // A false return from LoadToFormBeforeAdd passes false with the object's
                // ErrorDescription to SetBubbleEvent.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
                else
                    SetBubbleEvent(true);

            }
            catch (Exception e)
            {
                // Any exception thrown while the object loads or checks also passes false to
                // SetBubbleEvent, with the exception's message.
                SetBubbleEvent(false, e.Message);
            }
            finally
            {
                form.Freeze(false);
            }              
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, the GroupName user data source on the active form is reset to an empty
            // string.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";               
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                IItemClassification itemClassification = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (itemClassification as UIUDOBean).LoadFromForm(form);

                // The update path mirrors the add path but calls LoadToFormBeforeUpdate.
                if (!(itemClassification as UIUDOBean).LoadToFormBeforeUpdate(form))
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
                else
                    SetBubbleEvent(true);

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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

            // This handler has no catch block, so an exception still reaches the caller once the
            // finally block has unfrozen the form.
            try
            {
                form.Freeze(true);

                (UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification as UIUDOBean).LoadToForm(form);

                try
                {
                    // When Item throws, the catch adds "Load" as a short number of size 5 and then
                    // sets it to "4".
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }              
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            IItemClassification itemClassification = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;

            try
            {
                form.Freeze(true);

                (itemClassification as UIUDOBean).LoadFromForm(form);

                // When CanDelete returns true, nothing is passed to SetBubbleEvent here.
                if (!itemClassification.CanDelete())
                {
                    // The status bar is given a message key, and the object's ErrorDescription is
                    // passed to SetBubbleEvent.
                    StatusBarTools.DisplayMessage(
                        "DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    SetBubbleEvent(false, itemClassification.ErrorDescription);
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
            Form form = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                form.Freeze(true);

                // A loaded record is copied from the form into the object and then written back,
                // so LoadToForm can refresh the form's fields.
                IItemClassification p_IC = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;

                (p_IC as UIUDOBean).LoadFromForm(form);
                (p_IC as UIUDOBean).LoadToForm(form);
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


        /// <summary>
        /// Only forms of type DORBEFEN_ItemClass are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String.Equals compares case-sensitively, and it uses the same form type as the
            // EnableEvent attribute.
            return (businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass"));
        }


    }
}
