/*
 * Runs the business-object data events of the Item Text form. Before an add or update, a new
 * item-text object from the factory is filled from the active form and then validates and writes
 * back to it; its result, passed to SetBubbleEvent, decides whether the action goes ahead. Before
 * a delete, the same object is filled and asked whether deletion is allowed. After an update or a
 * load, the object writes its data back to the form. Each handler freezes the form while it works
 * and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.ItemText;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// Item Text 
    /// data events
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        #region CONST


		#endregion

		#region PrivateFields


		#endregion

		#region Constructors

		public ItemTextDataEventHandler() : base()
		{

		}

		#endregion

		#region Functions

		/// <summary>
		/// A false result from LoadToFormBeforeAdd cancels the add and reports the object's
		/// ErrorDescription. Any exception also cancels it, with the exception's message.
		/// </summary>
		public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					// Freezing stops the form redrawing during the edits. The finally block
					// unfreezes it even on failure, so the form is not left frozen.
					oForm.Freeze(true);
					var oUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;

					(oUDO as UIUDOBean).LoadFromForm(oForm);

					if ((oUDO as UIUDOBean).LoadToFormBeforeAdd(oForm) == false)
					{
						SetBubbleEvent(false, oUDO.ErrorDescription);
					}
					else
					{
						SetBubbleEvent(true);
					}
				}
				catch (Exception ex1)
				{
					SetBubbleEvent(false, ex1.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
			}
            catch (Exception ex1)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, the GroupName user data source on the active form is cleared.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception ex1)
            {
                throw;
            }
        }

        /// <summary>
        /// This mirrors the add path but calls LoadToFormBeforeUpdate to decide whether the update
        /// may proceed.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					oForm.Freeze(true);
					var oUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;

					(oUDO as UIUDOBean).LoadFromForm(oForm);

					if ((oUDO as UIUDOBean).LoadToFormBeforeUpdate(oForm) == false)
					{
						SetBubbleEvent(false, oUDO.ErrorDescription);
					}
					else
					{
						SetBubbleEvent(true);
					}
				}
				catch (Exception ex1)
				{
					SetBubbleEvent(false, ex1.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
				
            }
            catch (Exception ex1)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by the event's FormUID rather than taken as the active
                // form. With no inner catch here, exceptions reach the caller after the form is
                // unfrozen.
                var oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);
				try
				{
					oForm.Freeze(true);
					((Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText) as UIUDOBean).LoadToForm(oForm);

					// If reading the Load data source throws, the catch adds it as a short number
					// of size 5 and then sets it. The first update creates the source and later
					// updates only set it.
					try
					{
						oForm.DataSources.UserDataSources.Item("Load").Value = "4";
					}
					catch
					{
						oForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
						oForm.DataSources.UserDataSources.Item("Load").Value = "4";
					}
				}
				finally
				{
					oForm.Freeze(false);
				}
				
            }
            catch (Exception ex1)
            {
                throw;
            }
        }

        /// <summary>
        /// When CanDelete is false, a status-bar message is shown by its key and the delete is
        /// cancelled. When it is true, SetBubbleEvent is not called here.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
                var oUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;
				try
				{
					oForm.Freeze(true);
					(oUDO as UIUDOBean).LoadFromForm(oForm);

					if (oUDO.CanDelete() == false)
					{
						StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
						SetBubbleEvent(false, oUDO.ErrorDescription);
					}

				}
				catch (Exception ex1)
				{
					SetBubbleEvent(false, ex1.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}
			}
            catch (Exception ex1)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var oForm = ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					oForm.Freeze(true);
					// After a load, the form's data is read into the object and written straight
					// back through LoadToForm. Any exception calls SetBubbleEvent(false) with its
					// message.
					var oUDO = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.ItemText) as IItemText;
					(oUDO as UIUDOBean).LoadFromForm(oForm);
					(oUDO as UIUDOBean).LoadToForm(oForm);
				}
				catch (Exception ex1)
				{
					SetBubbleEvent(false, ex1.Message);
				}
				finally
				{
					oForm.Freeze(false);
				}

			}
            catch (Exception ex1)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_IText are handled; all others are passed
                // over.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch (Exception ex1)
            {
                throw;
            }
        }
        #endregion

        #region PrivateMethods
        #endregion

    }
}
