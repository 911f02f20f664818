using System;

using CylaLia.ProcessForce.API.Core;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    using Core.UI.Attributes;
    using Core.UI.Events;
    using API.Core.Factory;
    using API.Documents.ItemClassification;
    using Core.Connection;
    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// ItemClassification Data Event Handler controler.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ItemClassificationDataEventHandler"/> class.
        /// </summary>
        public ItemClassificationDataEventHandler()
        {
        }
          
        #endregion

        #region Public Override Methods

        /// <summary>
        /// This method is executed before the "Add" operation is performed in the form.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// A structure (BusinessObjectInfo) equal to the one received in HandleEvent that allows access to the form unique Id, etc.
        /// </param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form comes from ActiveForm, so the validation reads whichever form has focus
            // when the event fires.
            Form RiskAssessmentForm = ConnectionHolder.Application.Forms.ActiveForm;


            try
            {
                // The form is frozen while the document reads from and writes to it. The finally
                // block always unfreezes it, even when validation throws.
                RiskAssessmentForm.Freeze(true);
                // A new document is created for each event with an empty key. Its state comes only
                // from LoadFromForm on the next line.
                IItemClassification RiskAssessmentDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (RiskAssessmentDocument as UIUDOBean).LoadFromForm(RiskAssessmentForm);
                // The add is cancelled with the document's ErrorDescription when
                // LoadToFormBeforeAdd returns false. An exception also cancels it, with its
                // message, so the add never goes ahead after a failed validation.
                if (!(RiskAssessmentDocument as UIUDOBean).LoadToFormBeforeAdd(RiskAssessmentForm))
                    base.SetBubbleEvent(false, RiskAssessmentDocument.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception exc)
            {
                base.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                RiskAssessmentForm.Freeze(false);
            } 
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // After an add, GroupName is cleared on the active form so the next entry starts
            // empty. Item throws if the form has no GroupName user data source.
            ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value =
                "";
        }
        /// <summary>
        /// This method is executed before the "Update" operation is performed in the form.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// A structure (BusinessObjectInfo) equal to the one received in HandleEvent that allows access to the form unique Id, etc.
        /// </param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form RiskAssessmentForm = ConnectionHolder.Application.Forms.ActiveForm;

            try
            {
                RiskAssessmentForm.Freeze(true);
                IItemClassification RiskAssessmentDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (RiskAssessmentDocument as UIUDOBean).LoadFromForm(RiskAssessmentForm);
                // The update follows the same rule as the add. It goes ahead only when
                // LoadToFormBeforeUpdate returns true.
                if (!(RiskAssessmentDocument as UIUDOBean).LoadToFormBeforeUpdate(RiskAssessmentForm))
                    base.SetBubbleEvent(false, RiskAssessmentDocument.ErrorDescription);
                else
                    base.SetBubbleEvent(true);
            }
            catch (Exception exc)
            {
                base.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                RiskAssessmentForm.Freeze(false);
            }
        }

        /// <summary>
        /// This method is executed after the "Update" operation is performed in the form.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// A structure (BusinessObjectInfo) equal to the one received in HandleEvent that allows access to the form unique Id, etc.
        /// </param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the other handlers, this one gets the form by businessObjectInfo.FormUID
            // rather than the active form. It is the form that raised the event even if another
            // window has focus.
            Form RiskAssessmentForm = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            // There is no catch here, so an exception from LoadToForm or the "Load" source
            // propagates after the form is unfrozen.
            try
            {
                RiskAssessmentForm.Freeze(true);
                IItemClassification RiskAssessmentDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (RiskAssessmentDocument as UIUDOBean).LoadFromForm(RiskAssessmentForm);
                (RiskAssessmentDocument as UIUDOBean).LoadToForm(RiskAssessmentForm);

                try
                {
                    // After an update the form is reloaded, and "Load" is set to "4". The value is
                    // a short number, so assigning it as a string depends on the UI API converting
                    // it.
                    RiskAssessmentForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    // The item lookup throws when the "Load" source is missing. In that case it is
                    // created as a short number of size 5 and the value is set again, so the first
                    // update on a form still stores "4".
                    RiskAssessmentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    RiskAssessmentForm.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                RiskAssessmentForm.Freeze(false);
            }
        }
        #endregion

        /// <summary>
        /// This method is executed before the "Remove" operation is performed in the form.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// A structure (BusinessObjectInfo) equal to the one received in HandleEvent that allows access to the form unique Id, etc.
        /// </param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form RiskAssessmentForm = ConnectionHolder.Application.Forms.ActiveForm;
            // The document is created outside the try. A failure here is not turned into a
            // cancelled delete and the form is not frozen yet.
            IItemClassification RiskAssessmentDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
            try
            {
                RiskAssessmentForm.Freeze(true);
                (RiskAssessmentDocument as UIUDOBean).LoadFromForm(RiskAssessmentForm);
                // The handler vetoes the delete only when CanDelete is false. It shows the
                // status-bar message first and then cancels. When CanDelete is true, the bubble is
                // left unchanged.
                if (!RiskAssessmentDocument.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                    base.SetBubbleEvent(false, RiskAssessmentDocument.ErrorDescription);
                }

            }
            catch (Exception exc)
            {
                base.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                RiskAssessmentForm.Freeze(false);
            }
        }

        /// <summary>
        /// This method is executed after the "Load" operation is performed in the form.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// A structure (BusinessObjectInfo) equal to the one received in HandleEvent that allows access to the form unique Id, etc.
        /// </param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form RiskAssessmentForm = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                RiskAssessmentForm.Freeze(true);
                // After a record is loaded, it is read from the form and written back. This
                // refreshes the fields the document derives.
                IItemClassification RiskAssessmentDocument = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                (RiskAssessmentDocument as UIUDOBean).LoadFromForm(RiskAssessmentForm);
                (RiskAssessmentDocument as UIUDOBean).LoadToForm(RiskAssessmentForm);
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                RiskAssessmentForm.Freeze(false);
            }
        }
        /// <summary>
        /// Determines whether this handler handles the data event of the given form.
        /// </summary>
        /// <param name="businessObjectInfo">
        /// A structure (BusinessObjectInfo) equal to the one received in HandleEvent that allows access to the form unique Id, etc.</param>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler only handles events from forms whose type is exactly "DORBEFEN_ItemClass".
            // The comparison is case-sensitive.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass");
        }
    }
}
