/*
 * Drives the serial template form, where users build distribution, manufacturer and lot number
 * templates from placeholder tokens and check them. A button press either appends a token to a
 * template field through AppendString, or builds a serial template document from the form and runs
 * one of its three formula checks, with the result shown on the status bar. Pane buttons switch
 * between the three templates. Adding a record, or the 1282 menu event, resets date formats and
 * counters to defaults. A static resizer built on form load is applied on later resizes, and a
 * shared flag skips the first resize after load.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.SerialTemplate;
using CylaLia.ProcessForce.UI.Events.Helpers;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.SerialTemplate
{
  [EnableEvent("DORBEFEN_SerialTemplate")]
  class SerialTemplateEventHandler : ApplicationItemEvent
  {
    /// <summary>
    /// Starts with the resize flag set so the first resize is skipped, and registers CodeEdt as the
    /// only item whose changed value triggers OnValidateAfter.
    /// </summary>
    public SerialTemplateEventHandler()
    {
      isFormResizedForInitialization = true;
      ItemsToValidate = new List<string>();
      ItemsToValidate.Add("CodeEdt");
    }

    /// <summary>
    /// Static, so one resizer is shared by every instance of this handler; OnFormLoadAfter replaces
    /// it on each form load and OnFormResizeAfter uses it.
    /// </summary>
    static RectangleResizer rectangleResizer;

    public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
    {
      try
      {
        // For menu UID 1282, row 0 of the template table gets defaults: each of the three date
        // formats becomes yyyy-MM-dd and each of the three counters 0.
        if(menuEvent.MenuUID == "1282") {
            SAPbouiCOM.DBDataSource dataSource = menuEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            dataSource.SetValue("U_DistDtFr", 0,"yyyy-MM-dd");
            dataSource.SetValue("U_MnfDtFr", 0,"yyyy-MM-dd");
            dataSource.SetValue("U_LotDtFrmt", 0,"yyyy-MM-dd");
            dataSource.SetValue("U_DistCntr",0,"0");
            dataSource.SetValue("U_LotCntr",0,"0");
            dataSource.SetValue("U_MnfCntr",0,"0");
           }       
      }
      catch (Exception exception)
      {
        // A bare throw rethrows the caught exception with its original stack trace.
        throw;
      }
    }

    /// <summary>
    /// Appends a placeholder token to a template field in row 0 of the template table, trimming the
    /// stored value first, so "LOT- " plus "%Date%" gives "LOT-%Date%".
    /// </summary>
    private void AppendString(SAPbouiCOM.Form frm, string fieldName, string word)
    {
      SAPbouiCOM.DBDataSource currentDataSource = frm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
      // An empty field name means the placeholder goes into the template of the current pane, as
      // SwitchPanel sets it: 1 distribution, 2 manufacturer, 3 lot. Any other pane level leaves the
      // field name empty.
      if (string.IsNullOrEmpty(fieldName))
        switch (frm.PaneLevel)
        {
          case 1:
            fieldName = "U_DistTempl";
            break;
          case 2:
            fieldName = "U_MnfTempl";
            break;
          case 3:
            fieldName = "U_LotTempl";
            break;
        }

      string fieldValue = currentDataSource.GetValue(fieldName, 0).Trim() + word;
      currentDataSource.SetValue(fieldName, 0, fieldValue);
      // Moving an unchanged form from OK to update mode marks the record as edited so it can be
      // saved; add and update modes stay as they are.
      if(frm.Mode==BoFormMode.fm_OK_MODE)
        frm.Mode = BoFormMode.fm_UPDATE_MODE;
    }

    public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        switch (itemEvent.ItemUID)
        {
          // PICBtn and MORBtn pass no field, so their tokens go into the template of the visible
          // pane; the other buttons name their template field and write there whichever pane is
          // shown.
          case "PICBtn":
            AppendString(itemEvent.CurrentForm, "", "%PORDN%");
            break;

          case "MORBtn":
            AppendString(itemEvent.CurrentForm, "", "%MORDN%");
            break;

          case "DateBtn":
            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Date%");
            break;

          case "CountBtn":
            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Counter%");
            break;

          case "ItmBtn":
            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%ItemCode%");
            break;

          case "ClassBtn":
            AppendString(itemEvent.CurrentForm, "U_DistTempl", "%Classification%");
            break;

          case "LotDateBt":
            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Date%");
            break;

          case "LotCntBt":
            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Counter%");
            break;

          case "LotItmBt":
            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%ItemCode%");
            break;

          case "LotClassBt":
            AppendString(itemEvent.CurrentForm, "U_LotTempl", "%Classification%");
            break;

          case "ManDateBt":
            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Date%");
            break;

          case "ManCntBt":
            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Counter%");
            break;

          case "ManItmBt":
            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%ItemCode%");
            break;

          case "ManClassBt":
            AppendString(itemEvent.CurrentForm, "U_MnfTempl", "%Classification%");
            break;

          // The three validate buttons share one path: a serial template document is made with an
          // empty key, filled from the form, and cast to the concrete SerialTemplate class to
          // reach the formula check for its own template.
          case "ValBtn":
          case "LotValBt":
          case "ManValBt":
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otSerialTemplate);
            serialTemplate.LoadFromForm(frm);
            bool validationResult = false;
            switch (itemEvent.ItemUID)
            {
              case "ValBtn":
                validationResult = (serialTemplate as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateDistFormula();
                break;
              case "LotValBt":
                validationResult = (serialTemplate as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateLotFormula();
                break;
              case "ManValBt":
                validationResult = (serialTemplate as CylaLia.ProcessForce.API.Documents.SerialTemplate.SerialTemplate).ValidateMnfFormula();
                break;
            }
            // The outcome goes to the status bar as a short translated success or error message; a
            // failed check throws nothing.
            if (validationResult)
              ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationSucces"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Success);
            else
              ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchTemplateValidationError"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
            break;
        }
      }
      catch (Exception exception)
      {
        throw;
      }
    }

    public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // Reads the active form rather than the form carried by the event.
        SAPbouiCOM.Form oForm = ConnectionHolder.Application.Forms.ActiveForm;
        try
        {
          // Load works as a countdown of matrix loads to cancel: with Load at 2 the next two loads
          // are cancelled, leaving 1 and then 0, after which loads go through. A missing Load
          // source or a non-numeric value lands in the empty catch and the load proceeds.
          int load = System.Convert.ToInt32(oForm.DataSources.UserDataSources.Item("Load").Value);
          if (load > 0)
          {
            base.SetBubbleEvent(false);
            oForm.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();

          }
        }
        catch
        {

        }
      }
      catch (Exception exception)
      {
        throw;
      }
    }

    public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // SwitchPanel runs for every pressed item and acts only on the Dst, Man and Lot buttons.
        SwitchPanel(ref itemEvent);
        // After a successful add with item "1" the next new record gets the same defaults, so the
        // date formats and counters go back to "yyyy-MM-dd" and "0"; a found record keeps its own.
        if(itemEvent.ItemUID == "1" && itemEvent.ActionSuccess && itemEvent.CurrentForm.Mode == BoFormMode.fm_ADD_MODE) {
            DBDataSource dataSource = itemEvent.CurrentForm.DataSources.DBDataSources.Item("@DORBEFEN_OSTM");
            dataSource.SetValue("U_DistDtFr", 0,"yyyy-MM-dd"); 
            dataSource.SetValue("U_MnfDtFr", 0,"yyyy-MM-dd"); 
            dataSource.SetValue("U_LotDtFrmt", 0,"yyyy-MM-dd");  
            dataSource.SetValue("U_DistCntr",0,"0"); 
            dataSource.SetValue("U_LotCntr",0,"0");
            dataSource.SetValue("U_MnfCntr",0,"0"); 
        }
      }
      catch (Exception exception)
      {
        throw;
      }
    }

    public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // Only a changed value in an item listed in ItemsToValidate, which the constructor sets to
        // CodeEdt, triggers the refresh.
        if (itemEvent.ItemChanged && this.ItemsToValidate.Contains(itemEvent.ItemUID))
        {
          SAPbouiCOM.Form frm = itemEvent.CurrentForm;
          try
          {
            // The form stays frozen while a serial template document is read from it and written
            // back, so the form shows the document's values. An error goes to the status bar
            // instead of being thrown, and the finally block unfreezes the form either way.
            frm.Freeze(true);
            ISerialTemplate serialTemplate = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.otSerialTemplate) as ISerialTemplate;
            serialTemplate.LoadFromForm(frm);
            serialTemplate.LoadToForm(frm);
          }
          catch (Exception ex)
          {
            ConnectionHolder.Application.StatusBar.SetText(ex.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
          }
          finally
          {
            frm.Freeze(false);
          }
        }
      }
      catch (Exception exception)
      {
        throw;
      }
    }

    public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        try
        {
          // The default size comes from the form's XML definition under the working directory; a
          // zero height or width, or any exception while reading, falls back to 330 by 520.
          var height = RectangleResizer.GetDefaultHeight(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);
          var width = RectangleResizer.GetDefaultWidth(System.Environment.CurrentDirectory + @"\UI\Forms\Custom\SerialTemplate\DORBEFEN_SerialTemplateForm.xml", FormUID);

          if (height == 0 || width == 0)
            rectangleResizer = new RectangleResizer(330, 520);
          else
            rectangleResizer = new RectangleResizer(height, width);

        }
        catch (Exception exception)
        {
          rectangleResizer = new RectangleResizer(330, 520);
        }

        // Set so OnFormResizeAfter skips the resize that follows loading.
        isFormResizedForInitialization = true;
      }
      catch (Exception exception)
      {
        throw;
      }
    }

    public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
    {
      try
      {
        // The resizer runs only on the after-action of a resize while the flag is clear. The flag
        // is cleared on every call, before or after action, so only the first resize event after
        // load or construction is skipped.
        if (!itemEvent.BeforeAction)
          if (!isFormResizedForInitialization)
          {
            SAPbouiCOM.Form frm = itemEvent.CurrentForm;
            rectangleResizer.Resize(frm);
          }
        isFormResizedForInitialization = false;
      }
      catch (Exception exception)
      {
        throw;
      }
    }

    private void SwitchPanel(ref PItemEvent itemEvent)
    {
      try
      {
        if (itemEvent.ItemUID == "Dst" || itemEvent.ItemUID == "Man" || itemEvent.ItemUID == "Lot")
        {
          SAPbouiCOM.Form frm = itemEvent.CurrentForm;
          // Clicking the template name field moves focus there before the pane changes.
          frm.Items.Item("TmpNamEdt").Click(BoCellClickType.ct_Regular);
          try
          {
            // Freezing around the pane change holds redraws until the new level is set; the
            // finally block unfreezes even if setting it throws.
            frm.Freeze(true);
            switch (itemEvent.ItemUID)
            {
              case "Dst":
                frm.PaneLevel = 1;
                break;
              case "Man":
                frm.PaneLevel = 2;
                break;
              case "Lot":
                frm.PaneLevel = 3;
                break;
            }
          }
          finally
          {
            frm.Freeze(false);
          }
        }
      }
      catch (Exception exception)
      {
        // Errors here, including a missing TmpNamEdt item, are shown on the status bar through
        // application and not rethrown, so the reset in OnItemPressedAfter still runs.
        application.StatusBar.SetText(exception.Message, BoMessageTime.bmt_Long, BoStatusBarMessageType.smt_Error);
      }
    }

    public override bool HandleEvent(ref PItemEvent itemEvent)
    {
      try
      {
        // Only events from forms of type DORBEFEN_SerialTemplate reach this handler.
        return itemEvent.FormTypeEx == "DORBEFEN_SerialTemplate";
      }
      catch (Exception exception)
      {
        throw;
      }
    }
  }



}
