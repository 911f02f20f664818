/*
 * Handles the add, update, delete and load data events of item text forms. Most handlers freeze
 * the form, create a fresh IItemText through the UDO factory, fill it from the form with
 * LoadFromForm, and then either run a check or write the object back to the form. The freeze is
 * always released in a finally block. Errors inside that inner block go to SetBubbleEvent with
 * false and a message, while errors outside it are rethrown.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using SAPbouiCOM;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Foundation;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UserMessages;
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
  /// <summary>
  /// Registers this handler for data events of the "DORBEFEN_IText" object.
  /// </summary>
  [EnableEvent("DORBEFEN_IText")]
  class ItemTextDataEventHandler : ApplicationDataEvent
  {
    [Log(AttributeExclude = true)]
    public ItemTextDataEventHandler()
    {
    }

    /// <summary>
    /// Before an add, LoadToFormBeforeAdd decides the outcome. A false result passes the object's
    /// ErrorDescription to SetBubbleEvent(false, ...), and a true result calls SetBubbleEvent with
    /// no arguments.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form;
      IItemText itemText;

      try
      {
        form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          // The matching Freeze(false) in the finally block runs even when the inner catch handles
          // an exception.
          form.Freeze(true);

          itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
          (itemText as UIUDOBean).LoadFromForm(form);
          if ( ! (itemText as UIUDOBean).LoadToFormBeforeAdd(form))
          {
            SetBubbleEvent(false, itemText.ErrorDescription);
          }
          else
          { 
            SetBubbleEvent();
          }
        }
        catch (Exception ex)
        {
          // Failures from the factory, the cast or the loading are reported through SetBubbleEvent
          // rather than propagated.
          SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          form.Freeze(false);
        }
      }
      catch (Exception e)
      {
        // Exceptions from outside the inner catch, such as reading the active form or unfreezing
        // it, are rethrown unchanged.
        throw;
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // After an add, clears the "GroupName" user data source on the active form. If that source
        // does not exist, Item throws and the exception is rethrown.
        ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
      }
      catch (Exception e)
      {
        throw;
      }
    }

    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form;
      IItemText itemText;

      try
      {
        form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          form.Freeze(true);

          itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
          (itemText as UIUDOBean).LoadFromForm(form);
          // Follows the same sequence as the add check, but uses LoadToFormBeforeUpdate.
          if (!(itemText as UIUDOBean).LoadToFormBeforeUpdate(form))
          {
            SetBubbleEvent(false, itemText.ErrorDescription);
          }
          else
          {
            SetBubbleEvent();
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
      Form form;
      try
      {
        // Unlike the other handlers, this one gets the form by businessObjectInfo.FormUID instead
        // of taking the active form.
        form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
        try
        {
          form.Freeze(true);
          (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText as UIUDOBean).LoadToForm(form);
          try
          {
            // If setting "Load" throws, the catch adds it as a short number of size 5 and then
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
      catch (Exception e)
      {
        throw;
      }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form form;
      IItemText itemText;

      try
      {
        form = ConnectionHolder.Application.Forms.ActiveForm;
        // The object is created outside the inner try, so a factory failure is rethrown instead of
        // being reported through SetBubbleEvent.
        itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;

        try
        {
          form.Freeze(true);
          (itemText as UIUDOBean).LoadFromForm(form); ;

          // When CanDelete returns false, a status bar message is shown by key and then the error
          // description goes to SetBubbleEvent(false, ...). When it returns true, SetBubbleEvent
          // is not called here.
          if (!itemText.CanDelete())
          {
            StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
            SetBubbleEvent(false, itemText.ErrorDescription);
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

    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          // After a record loads, the same object reads the form and then writes back to it.
          form.Freeze(true);
          IItemText itemText = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OItemText) as IItemText;
          (itemText as UIUDOBean).LoadFromForm(form);
          (itemText as UIUDOBean).LoadToForm(form);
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

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      // Handles only forms whose FormTypeEx is exactly "DORBEFEN_IText". The comparison is
      // case-sensitive.
      return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
    }
  }
}
