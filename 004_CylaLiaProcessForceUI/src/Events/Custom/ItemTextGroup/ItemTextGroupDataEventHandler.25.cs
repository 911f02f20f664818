/*
 * Validates and refreshes the item text group form around its data events. Before an add or
 * update, a fresh item text group document is taken from the factory, filled from the active form,
 * and the document's before-add or before-update load decides whether the event goes on, with its
 * error text passed when it does not. Before a delete, the document's CanDelete check decides in
 * the same way. After a load or update, document content is written back to the form. Every
 * handler freezes the form while working and unfreezes it in a finally block, and HandleEvent
 * limits all of this to one form type.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
  /// <summary>
  /// The form type named here is the same string HandleEvent compares against.
  /// </summary>
  [EnableEvent("DORBEFEN_ItemTxtGrp")]
  [PSLog(PSLogBehavior.Debug)]
  internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
  {
    public ItemTextGroupDataEventHandler()
      : base(string.Empty)
    {
    }

    [PSLog(PSLogBehavior.Debug)]
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // The form comes from the active form rather than from businessObjectInfo, so it is
        // assumed to be the one raising the event.
        Form source = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          source.Freeze(true);
          IItemTextGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemTextGroup) as IItemTextGroup;
          (document as UIUDOBean).LoadFromForm(source);

          // A false result from LoadToFormBeforeAdd stops the add with the document's
          // ErrorDescription, and true lets it go on.
          if (!(document as UIUDOBean).LoadToFormBeforeAdd(source))
          {
            this.SetBubbleEvent(false, document.ErrorDescription);
          }
          else
          {
            this.SetBubbleEvent(true);
          }
        }
        catch (System.Exception ex)
        {
          // Any exception from the factory or the form loads is turned into a false bubble with
          // its message instead of escaping the handler.
          SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          // Unfreezing in finally keeps the form from staying frozen when loading throws.
          source.Freeze(false);
        }
      }
      catch (System.Exception ef)
      {
        throw;
      }
    }

    [PSLog(PSLogBehavior.Debug)]
    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {

    }


    [PSLog(PSLogBehavior.Debug)]
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form source = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          source.Freeze(true);
          IItemTextGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemTextGroup) as IItemTextGroup;
          (document as UIUDOBean).LoadFromForm(source);

          // This works like the add check, but goes through LoadToFormBeforeUpdate.
          if (!(document as UIUDOBean).LoadToFormBeforeUpdate(source))
          {
            this.SetBubbleEvent(false, document.ErrorDescription);
          }
          else
          {
            this.SetBubbleEvent(true);
          }
        }
        catch (System.Exception ex)
        {
          SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          source.Freeze(false);
        }
      }
      catch (System.Exception ef)
      {
        throw;
      }
    }

    [PSLog(PSLogBehavior.Debug)]
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Unlike the other handlers, this one finds the form by businessObjectInfo.FormUID instead
        // of taking the active form.
        Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
        try
        {
          form.Freeze(true);
          (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(form);
          try
          {
            // Setting the "Load" user data source throws when it does not exist yet on this form,
            // and the catch then creates it.
            form.DataSources.UserDataSources.Item("Load").Value = "4";
          }
          catch
          {
            // The source is added as a short number of size 5, then given the same value "4".
            form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            form.DataSources.UserDataSources.Item("Load").Value = "4";

         }

        }
        finally
        {
          // This method has no inner catch, so exceptions reach the outer rethrow while the form
          // is still unfrozen here.
          form.Freeze(false);
        }
      }
      catch (System.Exception ef)
      {
        throw;
      }
    }
    
    [PSLog(PSLogBehavior.Debug)]
    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form form = ConnectionHolder.Application.Forms.ActiveForm;
        IItemTextGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemTextGroup) as IItemTextGroup;
        try
        {
          form.Freeze(true);
          (document as UIUDOBean).LoadFromForm(form);
          // Only a failed CanDelete sets the bubble, to false, and a passing check leaves it as it
          // was.
          if (!document.CanDelete())
            this.SetBubbleEvent(false, document.ErrorDescription);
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
      catch (System.Exception ef)
      {
        throw;
      }
    }

    [PSLog(PSLogBehavior.Debug)]
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        Form source = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          source.Freeze(true);
          // The document is filled from the form and then written straight back to the same form.
          IItemTextGroup document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemTextGroup) as IItemTextGroup;
          (document as UIUDOBean).LoadFromForm(source);
          (document as UIUDOBean).LoadToForm(source);
        }
        catch (System.Exception ex)
        {
          SetBubbleEvent(false, ex.Message);
        }
        finally
        {
          source.Freeze(false);
        }
      }
      catch (System.Exception ef)
      {
        throw;
      }
    }

    [PSLog(PSLogBehavior.Debug)]
    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Only events from forms of type "DORBEFEN_ItemTxtGrp" reach this handler. The match is exact
        // and case-sensitive.
        return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
      }
      catch (System.Exception ef)
      {
        throw;
      }
    }

    
  }
}
