/*
 * Handles SAP Business One data events for the "DORBEFEN_OIPhra" user-defined object, checking and
 * refreshing the form around add, update, delete and load. Each handler builds a fresh item-phrase
 * document through UdoFactoryClass and usually fills it from the form with LoadFromForm. Depending
 * on the event, the document then checks itself before a save, is asked whether it CanDelete, or
 * writes data back with LoadToForm. SetBubbleEvent carries the outcome: false with a message
 * cancels the operation, and true lets it go on. HandleEvent limits all of this to forms whose
 * FormTypeEx equals the object type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.ObjectTypes;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// Registers this handler for data events of the "DORBEFEN_OIPhra" object.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent

    {
        public ItemPhrasesDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, LoadToFormBeforeAdd decides whether the add may go on. A false result
        /// cancels with the document's ErrorDescription. An exception inside the inner try also
        /// cancels, using its message, and is not rethrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    var oItemPhrase =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (oItemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    
                    // The same instance was just filled by LoadFromForm, so the check works on the
                    // values currently entered on the form.
                    if (!(oItemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, oItemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception oex)
                {
                    SetBubbleEvent(false, oex.Message);
                }
                finally
                {
                    // This finally block runs after a pass, a cancel or a caught exception, so the
                    // form is unfrozen in every one of those cases.
                    form.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After an add succeeds, this clears the "GroupName" user data source on the active form.
        /// Any exception raised while doing so is rethrown to the caller.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                form.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Mirrors the add handler but calls LoadToFormBeforeUpdate, so an update can be cancelled
        /// with the document's ErrorDescription or an exception message.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    var oItemPhrase =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;

                    (oItemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (!(oItemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, oItemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
        /// Unlike the other handlers, the form is looked up by businessObjectInfo.FormUID rather
        /// than taken as the active form. The new document is pushed to the form with LoadToForm
        /// without first reading from it.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    ((UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase) as CylaLia.ProcessForce.API.Core.UIUDOBean)
                        .LoadToForm(form);
                    // If reading the "Load" user data source throws, the catch adds it as a short
                    // number of size 5 and sets it again. Either way, "Load" ends up holding "4".
                    try
                    {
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
            catch (System.Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// SetBubbleEvent(true) is never called here. The delete is cancelled only when CanDelete
        /// returns false or an exception is caught in the inner block.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a failure in the factory skips
                // the inner catch and is rethrown by the outer one.
                var oItemPhrase = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                try
                {
                    form.Freeze(true);
                    (oItemPhrase as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                    if (!(oItemPhrase).CanDelete())
                    {
                        // A fixed message is shown on the status bar, and the delete is also
                        // cancelled with the document's own ErrorDescription.
                        StatusBarTools.DisplayMessage(
                            "DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, oItemPhrase.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
        /// After a record loads, one instance reads the form and then writes its data straight back
        /// with LoadToForm.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;

                try
                {
                    form.Freeze(true);
                    var oItemPhrase1 =
                        UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIPhra) as IItemPhrase;
                    (oItemPhrase1 as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (oItemPhrase1 as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception oex)
                {
                    SetBubbleEvent(false, oex.Message);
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
        /// string.Equals compares ordinally, so a FormTypeEx that differs only in letter case is
        /// not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OIPhra" are handled; data events from all other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
