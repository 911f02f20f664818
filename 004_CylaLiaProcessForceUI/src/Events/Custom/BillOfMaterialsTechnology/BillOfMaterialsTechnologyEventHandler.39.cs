/*
 * Sets up the item-event handler for the bill-of-materials technology form with the state its
 * resize logic uses: a flag marking the form for initial resizing, empty resize and validation
 * lists, a layout descriptor read from the form's XML file, and a restore-adjust helper.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
  using CylaLia.Core.UI.Attributes;
  using CylaLia.Core.UI.Events;
  using CylaLia.Core.UI.Events.Args;
  using CylaLia.Core.UI.Tools;
  using CylaLia.ProcessForce.Api;
  using CylaLia.ProcessForce.Api.Errors;
  using CylaLia.ProcessForce.Api.Events.Args.BillOfMaterialsTechnology;
  using CylaLia.ProcessForce.Api.Events.BillOfMaterials;
  using CylaLia.ProcessForce.Application;
  using CylaLia.ProcessForce.Models.Logs;
  using CylaLia.ProcessForce.Tools;
  using PostSharp.Patterns.Diagnostics;
  using SapBusinessOne.Wrappers;
  using System;
  using System.Collections.Generic;
  using SAPbouiCOM;

  [EnableEvent("DORBEFEN_OBOMTech")]
  public class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
  {
    public BillOfMaterialsTechnologyEventHandler()
    {
      this.isFormResizedForInitialization = true;
      this.resizeinformation = new List<ItemResizeInfo>();
      this.ItemsToValidate = new List<string>();
      // Loads the form's layout descriptor.
      this.InitializeFormResizeInfo();
      this.formRestoreAdjHelper = new FormRestoreAdjustHelper();
    }

    public void InitializeFormResizeInfo()
    {
      // The XML path is built from Environment.CurrentDirectory, so the file is found only when
      // the process runs from the folder holding UI\Forms.
      this.formresizer = new FormResizeInfo($@"{Environment.CurrentDirectory}\UI\Forms\Custom\BillOfMaterialsTechnology\DORBEFEN_BillOfMaterialsTechnologyForm.xml");
    }
  }
}
