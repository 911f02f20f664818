/*
 * Runs the validation and refresh steps for the item classification form whenever its business
 * data is added, updated, deleted or loaded, and HandleEvent limits this to that form type. Each
 * handler makes a new IItemClassification document from the UDO factory and fills it with
 * LoadFromForm. The before-add, before-update and before-delete handlers then validate and report
 * the outcome through SetBubbleEvent, passing the error text. The after-update and after-load
 * handlers write the document's values back with LoadToForm. The form is frozen while this runs
 * and unfrozen in a finally block, and no state is kept between events apart from the constants.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Passes the same form type id that HandleEvent compares against.
    /// </summary>
    [EnableEvent(ItemClassificationDataEventHandler.ITEM_CLASSIFICATION_FORM_TYPE_ID)]
    class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Matched against FormTypeEx with string.Equals, which is ordinal and case-sensitive.
        /// </summary>
        internal const string ITEM_CLASSIFICATION_FORM_TYPE_ID = "DORBEFEN_ItemClass";
        /// <summary>
        /// User data source that is cleared after a successful add.
        /// </summary>
        private const string GROUP_NAME = "GroupName";
        /// <summary>
        /// User data source that is set to "4" after each update and created on demand if the form
        /// lacks it.
        /// </summary>
        private const string USER_DATA_SOURCE_ID = "Load";

        #region Constructor

        public ItemClassificationDataEventHandler()
        {
        }

        #endregion Constructor

        #region Public Methods

        /// <summary>
        /// Validates a new record: the form values are copied into a document, and
        /// LoadToFormBeforeAdd decides whether the add may go ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // If the factory returns something other than IItemClassification, the as-cast
                    // gives null and the next call throws, which the catch below turns into a
                    // false result.
                    IItemClassification reportVariantSettings = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification;
                    reportVariantSettings.LoadFromForm(form);
                    if (!reportVariantSettings.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, reportVariantSettings.ErrorDescription);
                    }
                    else
                    {
                        // On success the result is set to true explicitly.
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the factory or the loading becomes a false result with
                    // the exception message, instead of escaping the handler.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Runs on every path, so the form never stays frozen after a failure.
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // Only failures outside the inner try reach here, such as reading ActiveForm or
                // unfreezing. The bare throw keeps the original stack.
                throw;
            }
        }

        /// <summary>
        /// Does nothing when the add failed.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the group name field once the add has succeeded.
                if (!businessObjectInfo.ActionSuccess)
                {
                    return;
                }
                // Throws if the form has no GroupName data source, and the exception propagates.
                GetApplication().Forms.Item(businessObjectInfo.FormUID).DataSources.UserDataSources.Item(GROUP_NAME).Value = "";
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same path as the add check but calls LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemClassification reportVariantSettings = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                    reportVariantSettings.LoadFromForm(form);
                    if (!reportVariantSettings.LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, reportVariantSettings.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }

                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Looks the form up by the event's FormUID, where the other handlers use the
                // active form.
                Form form = (GetApplication().Forms.Item(businessObjectInfo.FormUID));
                try
                {
                    form.Freeze(true);

                    IItemClassification reportVariantSettings = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                    reportVariantSettings.LoadFromForm(form);
                    reportVariantSettings.LoadToForm(form);

                    // If setting the value fails for any reason, the catch adds the data source as
                    // a short number of size 5 and sets it again.
                    try
                    {
                        form.DataSources.UserDataSources.Item(USER_DATA_SOURCE_ID).Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add(USER_DATA_SOURCE_ID, BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item(USER_DATA_SOURCE_ID).Value = "4";
                    }
                }

                finally
                {
                    // There is no catch in this handler, so errors propagate after the form is
                    // unfrozen.
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Created before the inner try, so a factory failure is rethrown by the outer
                // catch instead of producing a false result.
                IItemClassification reportVariantSettings = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                try
                {
                    form.Freeze(true);

                    reportVariantSettings.LoadFromForm(form);
                    // When CanDelete is true, SetBubbleEvent is not called at all.
                    if (!reportVariantSettings.CanDelete())
                    {
                        // The argument is a message key that is passed as it stands to
                        // StatusBarTools.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, reportVariantSettings.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Refreshes the form from its loaded data by a round trip through the document.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemClassification reportVariantSettings = (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification) as IItemClassification);
                    reportVariantSettings.LoadFromForm(form);
                    reportVariantSettings.LoadToForm(form);
                }
                catch (Exception ex)
                {
                    this.SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns whether this handler applies to the event. A null FormTypeEx would throw, and
        /// that exception is rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx.Equals(ITEM_CLASSIFICATION_FORM_TYPE_ID);
            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion Public Methods
    }
}
