/*
 * Prepares the supplier scorecard form on load: it makes sure one tab is selected, sets up
 * user-defined fields from an empty scorecard document, and starts a background thread that
 * enlarges the form to at least the size of its XML layout. The form is made visible in the
 * finally block without waiting for that thread.
 */
using System;
using System.Linq;
using System.Threading;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Logging;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Common;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Tools;
using CylaLia.Core.UI.Menus;
using CylaLia.Core.UI.Menus.Queries;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Exceptions;
using CylaLia.Core.UI.UIFactory;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Utility;
using System.Data.Common;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.SupplierScoreCard
{
  [LoadForm("DORBEFEN_SupplierSC", @"UI/Forms/Custom/SupplierScoreCard/DORBEFEN_SupplierScoreCardForm.xml", new[] { "DORBEFEN_SSC", "3" }, RequiredLicenceType.Inventory)]
  public class SupplierScoreCardForm : AbstractFormInitializer
  {
    public class UserDataSources
    {

      public UserDataSources()
      {
      }
    }
    public class CFL
    {


      public CFL()
      {
      }
    }


    public class Controls
    {


      public Controls()
      {
      }

      public class Summary
      {

        public Summary()
        {
        }
        public class Columns
        {

          public Columns()
          {
          }

        }
      }

      public class Details
      {

        public Details()
        {
        }
        public class Columns
        {


          public Columns()
          {
          }

        }
      }

      public class Notes
      {

        public Notes()
        {
        }
      }

      public class Attachments
      {


        public Attachments()
        {
        }
        public class Columns
        {

          public Columns()
          {
          }



        }

      }
    }

    public SupplierScoreCardForm(Application app) : base(app)
    {
    }

    public static bool IsFileDialogDisplayed { get; set; }

    // Returns true when the XOR of tab_0 to tab_2 equals the state of tab_3. With no tab selected
    // this is false == false, which is true, and with exactly one tab selected the two sides
    // differ, so it returns false.
    private bool SelectDefaultFolder(Form form)
    {
      return (((Folder)form.Items.Item("tab_0").Specific).Selected ^
             ((Folder)form.Items.Item("tab_1").Specific).Selected ^
  ((Folder)form.Items.Item("tab_2").Specific).Selected) ==
 ((Folder)form.Items.Item("tab_3").Specific).Selected;
    }

    public override void InitializeForm(Form form)
    {
      try
      {
        if (SelectDefaultFolder(form))
          ((Folder)form.Items.Item("tab_0").Specific).Select();

        var supplierScoreCardDocument = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes._Scorecard) as API.Documents.Other.SupplierScoreCard.ISupplierScoreCard;

        UDFInitializator.InitializeUserFields(supplierScoreCardDocument, ref form);
        Form thisForm = form;
        // The resize runs on its own thread after a 10 ms pause, and any exception is caught
        // there, so InitializeForm returns at once.
        var resizeThread = new Thread(() =>
        {
          try
          {
            Thread.Sleep(10);
            // Freezing around the resize keeps the form from redrawing between the size checks and
            // the Resize call.
            thisForm.Freeze(true);
            // Each dimension is raised to at least its XML value. A form 300 high with
            // originalXmlHeight 400 is resized to 400 high, while a form 500 high stays at 500.
            int currentHeight = thisForm.Height < originalXmlHeight ? originalXmlHeight : thisForm.Height;
            int currentWidth = thisForm.Width < originalXmlWidth ? originalXmlWidth : thisForm.Width;
            thisForm.Resize(currentWidth, currentHeight);
            thisForm.Freeze(false);
          }
          catch (Exception e)
          {
          }
        });
        resizeThread.Start();
      }
      finally
      {
        form.VisibleEx = true;
      }
    }


  }
}
