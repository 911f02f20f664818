/*
 * Handles SAP Business One data events for item phrase group forms by creating an item phrase
 * group object from the factory and moving data between it and the form. Before add, update and
 * delete, it loads the form into the object and asks the object for a yes or no. A no cancels the
 * event with the object's error text. After load and update, it writes object data back into the
 * form. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using System;

using CylaLia.Core.Connection;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhraseGroup;



namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrasesGroup
{
    [EnableEvent("DORBEFEN_ItemPhGrp")]
    internal class ItemPhrasesGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Reads the active form, not the form named by businessObjectInfo.FormUID. The add then
        /// goes ahead only if LoadToFormBeforeAdd accepts the data loaded from that form.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
			
                    IItemPhraseGroup UDO = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;

                    (UDO as UIUDOBean).LoadFromForm(form);

                    // A false result calls SetBubbleEvent(false, ...), which stops the add and
                    // shows the object's ErrorDescription. A true result lets the add continue.
                    if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, UDO.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception exc)
                {
                    // An exception from creating or loading the object also cancels the add, and
                    // the exception message is shown instead.
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    // Runs in finally, so the form is unfrozen whether or not the steps above
                    // throw.
                    form.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                // Exceptions raised outside the inner try, such as a failure to get the active
                // form, are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// Follows the same sequence as OnFormDataAddBefore, but the yes or no comes from
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
			
                    IItemPhraseGroup UDO = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;

                    (UDO as UIUDOBean).LoadFromForm(form);

                    if (!(UDO as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, UDO.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Finds the form by businessObjectInfo.FormUID and loads object data into it. There is no
        /// inner catch, so failures are rethrown rather than turned into a cancelled event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
		    try
		    {
			    Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
			    try
			    {
				    form.Freeze(true);
				
				    IItemPhraseGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;

				    (UDO as UIUDOBean).LoadToForm(form);
					try
					{
				        // Item throws when the form has no "Load" user data source yet. The catch
				        // then adds it as a short number and sets the value again, so the value is
				        // set in either case.
				        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
					catch (Exception exception)
					{
					    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER);
				        form.DataSources.UserDataSources.Item("Load").Value = "4";
					}
                }
			    finally
			    {
				    form.Freeze(false);
			    }
		    }
		    catch (System.Exception ex)
		    {
			    throw;
		    }
        }

        /// <summary>
        /// The object is created before the inner try. A factory failure is therefore rethrown
        /// instead of cancelling the delete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
			    Form form = ConnectionHolder.Application.Forms.ActiveForm;
                IItemPhraseGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;
                try
                {
                    form.Freeze(true);

                    (UDO as UIUDOBean).LoadFromForm(form);

                    // Only a false CanDelete changes the bubble state. A successful check leaves
                    // SetBubbleEvent uncalled, so the delete proceeds with the default state.
                    if (!UDO.CanDelete())
                    {
                        SetBubbleEvent(false, UDO.ErrorDescription);
                    }
                }
                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

        /// <summary>
        /// Handle the <see cref="ItemEventType.FORM_DATA_LOAD"/> event after it is handled.
        /// </summary>
        /// <param name="businessObjectInfo">The <see cref="PBusinessObjectInfo"/> instance that describes the event.</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
			    Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // LoadFromForm copies the loaded record into the object, then LoadToForm
                    // writes the object's data back into the same form. Any exception here calls
                    // SetBubbleEvent(false) with the message.
                    IItemPhraseGroup UDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_ItemPhraseGroup) as IItemPhraseGroup;

                    (UDO as UIUDOBean).LoadFromForm(form);
                    (UDO as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception exc)
                {
                    SetBubbleEvent(false, exc.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception exc)
            {
                throw;
            }
        }

	    /// <summary>
	    /// Handle the <see cref="ItemEventType.FORM_EVENT_HANDLING_CHECK"/> event before it is handled.
	    /// </summary>
	    /// <param name="businessObjectInfo">The <see cref="PBusinessObjectInfo"/> instance that describes the event.</param>
	    /// <returns><b>true</b> if the specified form should receive events; otherwise, <b>false</b>.</returns>
	    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
	    {
		    // Only forms of type DORBEFEN_ItemPhGrp, the type in the EnableEvent attribute, get these
		    // handlers.
		    return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemPhGrp");
	    }
    }
}
