/*
 * Validates and refreshes item group group data on SAP Business One forms of type
 * "DORBEFEN_ItemGrpGrp" around add, update, delete and load. Each event handler asks the UDO
 * factory for a new document, fills it from the form, and then either checks it before the action
 * or writes it back to the form afterwards. A failed check or a caught exception cancels the event
 * through SetBubbleEvent, with the document's error description or the exception message. Each
 * call freezes the form while it works and unfreezes it in a finally block. No state is kept
 * between calls.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    [Log]
    internal class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler() : base() { }

        /// <summary>
        /// Runs before the add is committed. Only the bubble flag set here lets the add go on, and
        /// exceptions thrown inside are reported through that flag instead of propagating.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing holds back redraws while the document reads and writes the form.
                    // The finally block unfreezes the form even when loading throws.
                    f.Freeze(true);
                    var igg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITG) as IItemGroupGroup;

                    (igg as UIUDOBean).LoadFromForm(f);
                    // If LoadToFormBeforeAdd returns false, the add is cancelled and the
                    // document's ErrorDescription is shown.
                    if (!(igg as UIUDOBean).LoadToFormBeforeAdd(f)) SetBubbleEvent(false, igg.ErrorDescription);
                    else SetBubbleEvent(true);
                }
                catch (Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    f.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same check as before an add, but it calls LoadToFormBeforeUpdate, so a false result
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					f.Freeze(true);
					var igg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITG) as IItemGroupGroup;

					(igg as UIUDOBean).LoadFromForm(f);
					if (!(igg as UIUDOBean).LoadToFormBeforeUpdate(f)) SetBubbleEvent(false, igg.ErrorDescription);
					else SetBubbleEvent(true);
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					f.Freeze(false);
				}
			}
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by the FormUID in the event info, not taken as the active
                // form.
                var f = GetApplication().Forms.Item(businessObjectInfo.FormUID);
				try
				{
					f.Freeze(true);
					var igg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITG) as IItemGroupGroup;

					var x = (igg as UIUDOBean).LoadToForm(f);
					try
					{
						// Sets the user data source "Load" to "4". If reading the item throws, for
						// example because the data source is missing, the catch adds it as a short
						// number of size 5 and then sets the value.
						f.DataSources.UserDataSources.Item("Load").Value = "4";
					}
					catch
					{
						f.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						f.DataSources.UserDataSources.Item("Load").Value = "4";
					}

				}
				finally
				{
					f.Freeze(false);
				}
			}
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure is rethrown
                // rather than turned into a cancelled delete.
                var igg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITG) as IItemGroupGroup;
				try
				{
					f.Freeze(true);
					(igg as UIUDOBean).LoadFromForm(f);
					// The bubble flag is set only when CanDelete refuses, which cancels the
					// delete. Otherwise the flag is left untouched.
					if (!igg.CanDelete())
					{
						SetBubbleEvent(false, igg.ErrorDescription);
					}
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					f.Freeze(false);
				}
			}
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var f = ConnectionHolder.Application.Forms.ActiveForm;
				try
				{
					// After a load, the document is filled from the form and then written back to
					// it, inside a freeze.
					f.Freeze(true);
					var igg = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OITG) as IItemGroupGroup;

					(igg as UIUDOBean).LoadFromForm(f);
					(igg as UIUDOBean).LoadToForm(f);
				}
				catch (Exception exc)
				{
					SetBubbleEvent(false, exc.Message);
				}
				finally
				{
					f.Freeze(false);
				}
			}
            catch (Exception)
            {
                throw;
            }
        }
        #region Handle Events
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_ItemGrpGrp" are handled; any other form type
            // returns false.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
        #endregion
    }
}
