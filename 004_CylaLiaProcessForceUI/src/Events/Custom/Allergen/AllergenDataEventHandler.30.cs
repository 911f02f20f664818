/*
 * Handles the add, update, delete and load data events of forms whose type is "DORBEFEN_Allergen",
 * which HandleEvent checks by matching the form type. Each handler gets a new allergen document
 * from the factory, fills it from the current form with LoadFromForm, and then either checks it or
 * writes it back to the form. When a check returns false or an exception is thrown, the handler
 * shows a status-bar error and calls SetBubbleEvent(false). Update is split over two calls: the
 * before handler keeps the form and document in the tempForm and tempUdo fields, and the after
 * handler reuses them, so it relies on the before handler having run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
  using System;
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Tools;
  using CylaLia.ProcessForce.API.Core;

  using CylaLia.ProcessForce.API.Documents.Ingredients;

  using SAPbouiCOM;

  [EnableEvent("DORBEFEN_Allergen")]
  internal partial class AllergenDataEventHandler : ApplicationDataEvent
  {
    public AllergenDataEventHandler() : base()
    {
    }

    /// <summary>
    /// Runs before a new allergen is added. The document is read from the form and then checked by
    /// LoadToFormBeforeAdd.
    /// </summary>
    public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form frm = businessObjectInfo.CurrentForm;
      try
      {
        // The form is frozen while the document is read and checked, and the finally block
        // unfreezes it on every path, even when an exception is thrown.
        frm.Freeze(true);
        IAllergen allergen = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otAllergen) as IAllergen;
        ((UIUDOBean)allergen).LoadFromForm(frm);
        // When the check returns false, its ErrorDescription is shown and bubbling is turned off.
        if (!((UIUDOBean)allergen).LoadToFormBeforeAdd(frm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ((IUDOBean)allergen).ErrorDescription });
          base.SetBubbleEvent(false);
        }
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message });
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        base.SetBubbleEvent(false);
      }
      finally
      {
        frm.Freeze(false);
      }
    }

    public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    /// <summary>
    /// Keeps the form and document in fields instead of locals because OnFormDataUpdateAfter needs
    /// them later. Unlike the add and delete handlers, this one does not freeze the form.
    /// </summary>
    public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        tempForm = businessObjectInfo.CurrentForm;
        tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otAllergen) as IAllergen;
        ((UIUDOBean)tempUdo).LoadFromForm(tempForm);

        if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ((IUDOBean)tempUdo).ErrorDescription });
          base.SetBubbleEvent(false);
        }
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        base.SetBubbleEvent(false);
      }
    }

    /// <summary>
    /// Uses the tempForm and tempUdo fields set by OnFormDataUpdateBefore. There are three separate
    /// try blocks, so a failure in one step does not skip the steps after it.
    /// </summary>
    public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      try
      {
        // Any failure when adding the one-digit "Load" user data source is ignored, so the reload
        // below still runs.
        tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
      }
      catch (Exception) { }

      try
      {
        ((UIUDOBean)tempUdo).LoadToForm(tempForm);
        tempForm.Freeze(false);
      }
      catch (Exception e)
      {
        tempForm.Freeze(false);
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }

      try
      {
        // Sets "Load" to "1" once the document has been written back to the form. Errors here are
        // ignored, as they are when the source is added.
        tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
      }
      catch (Exception) { }
    }

    public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form frm = businessObjectInfo.CurrentForm;
      try
      {
        frm.Freeze(true);
        IAllergen allergen = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otAllergen) as IAllergen;
        ((UIUDOBean)allergen).LoadFromForm(frm);
        // Deletion is checked with CanDelete on the data read from the form. A false result stops
        // the delete and shows the document's ErrorDescription.
        if (!((IUDOBean)allergen).CanDelete())
        {
          StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ((IUDOBean)allergen).ErrorDescription });
          base.SetBubbleEvent(false);
        }
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message });
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
        base.SetBubbleEvent(false);
      }
      finally
      {
        frm.Freeze(false);
      }
    }

    public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
    {
    }

    /// <summary>
    /// After a record loads, the document is read from the form and written straight back with
    /// LoadToForm.
    /// </summary>
    public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
    {
      Form frm = businessObjectInfo.CurrentForm;
      try
      {
        frm.Freeze(true);
        IAllergen allergen = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otAllergen) as IAllergen;
        ((UIUDOBean)allergen).LoadFromForm(frm);
        ((UIUDOBean)allergen).LoadToForm(frm);
        // Forms in view mode stay in view mode. Any other mode is set to OK mode, which clears a
        // mode the write-back may have changed.
        if (frm.Mode != BoFormMode.fm_VIEW_MODE)
        {
          frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
        }
      }
      catch (Exception e)
      {
        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
        CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
      }
      finally
      {
        frm.Freeze(false);
      }
    }

    public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
    {
      return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
    }
  }
}
