/*
 * Switches eight formula edit fields on an item group form between two sources. InitUDS copies
 * formula values from the API configuration into user data sources. BindUDS shows those values
 * read-only, and BindDataSource binds the same fields to editable columns of the OITB table. Both
 * binding methods look up the same eight item IDs and repeat one bind, auto-manage and enable
 * pattern per field, so each field ends up in only one of the two states at a time. A field's
 * display value depends on which binding method ran last.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.ItemGroup
{
  using System;

  /// <summary>
  /// Holds only static helpers and no state, so every call works only on the form passed in.
  /// </summary>
  public class ItemGroupTools
  {
    /// <summary>
    /// Fills the user data sources U_IGItems through U_IGScYd with the configured formulas, so that
    /// fields bound to them by BindUDS display these values. The form must already declare all
    /// eight data sources, because Item looks each one up by its ID.
    /// </summary>
    public static void InitUDS(SAPbouiCOM.Form frm)
    {
      try
      {
        // Each line reads the same configuration entry again and converts its formula property
        // with ToString. A null property would throw a NullReferenceException, which reaches the
        // caller.
        frm.DataSources.UserDataSources.Item("U_IGItems").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].ItemsFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGCoProd").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].CoproductsFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGScrap").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].ScrapFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGPhan").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].PhantomsFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGYd").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].Dflt_YieldFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGCoPrYd").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].Dflt_CoproductYieldFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGByPrYd").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].Dflt_ItemYieldFormula.ToString();
        frm.DataSources.UserDataSources.Item("U_IGScYd").Value = CylaLia.ProcessForce.API.Configuration.ConfigurationHolder.Configuration[""].Dflt_ScrapYieldFormula.ToString();
      }
      catch (Exception)
      {
        // A bare throw rethrows the caught exception with its original stack, so callers see the
        // same failure as without the try block.
        throw;
      }
    }

    /// <summary>
    /// Binds each field to its matching U_IG user data source, then locks it, giving a read-only
    /// view of the configured formulas. The fields are bound in a fixed order, and a lookup failure
    /// on any item stops the binding part way through.
    /// </summary>
    public static void BindUDS(string table, SAPbouiCOM.Form frm)
    {
      try
      {
        SAPbouiCOM.EditText Items = (SAPbouiCOM.EditText)frm.Items.Item("FItemsEdt").Specific;
        SAPbouiCOM.EditText CoProd = (SAPbouiCOM.EditText)frm.Items.Item("FCoProdEdt").Specific;
        SAPbouiCOM.EditText Scrap = (SAPbouiCOM.EditText)frm.Items.Item("FScrapEdt").Specific;
        SAPbouiCOM.EditText Phan = (SAPbouiCOM.EditText)frm.Items.Item("FPhanEdt").Specific;
        SAPbouiCOM.EditText Yd = (SAPbouiCOM.EditText)frm.Items.Item("FYdEdt").Specific;
        SAPbouiCOM.EditText CoPrYd = (SAPbouiCOM.EditText)frm.Items.Item("FCoPrYdEdt").Specific;
        SAPbouiCOM.EditText ByPrYd = (SAPbouiCOM.EditText)frm.Items.Item("FByPrYdEdt").Specific;
        SAPbouiCOM.EditText ScYd = (SAPbouiCOM.EditText)frm.Items.Item("FScYdEdt").Specific;

        // An empty table name in SetBound binds the field to a user data source instead of a
        // database table column, so edits here never reach the item group record.
        Items.DataBind.SetBound(true, "", "U_IGItems");
        // Setting ama_Editable to false for the modes in mask 1 keeps the form from making the
        // field editable again when it changes mode. Disabling the item right after this blocks
        // input in the current mode as well.
        frm.Items.Item("FItemsEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FItemsEdt").Enabled = false;
        CoProd.DataBind.SetBound(true, "", "U_IGCoProd");
        frm.Items.Item("FCoProdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FCoProdEdt").Enabled = false;
        Scrap.DataBind.SetBound(true, "", "U_IGScrap");
        frm.Items.Item("FScrapEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FScrapEdt").Enabled = false;
        Phan.DataBind.SetBound(true, "", "U_IGPhan");
        frm.Items.Item("FPhanEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FPhanEdt").Enabled = false;
        Yd.DataBind.SetBound(true, "", "U_IGYd");
        frm.Items.Item("FYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FYdEdt").Enabled = false;
        CoPrYd.DataBind.SetBound(true, "", "U_IGCoPrYd");
        frm.Items.Item("FCoPrYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FCoPrYdEdt").Enabled = false;
        ByPrYd.DataBind.SetBound(true, "", "U_IGByPrYd");
        frm.Items.Item("FByPrYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FByPrYdEdt").Enabled = false;
        ScYd.DataBind.SetBound(true, "", "U_IGScYd");
        frm.Items.Item("FScYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_False);
        frm.Items.Item("FScYdEdt").Enabled = false;


      }
      catch (Exception)
      {
        throw;
      }
    }

    /// <summary>
    /// Does the opposite of BindUDS, binding each field to an OITB user field and unlocking it so
    /// that the stored group formulas can be edited and saved. After this call the fields show the
    /// record's values, not the configured ones.
    /// </summary>
    public static void BindDataSource(string table, SAPbouiCOM.Form frm)
    {
      try
      {
        SAPbouiCOM.EditText Items = (SAPbouiCOM.EditText)frm.Items.Item("FItemsEdt").Specific;
        SAPbouiCOM.EditText CoProd = (SAPbouiCOM.EditText)frm.Items.Item("FCoProdEdt").Specific;
        SAPbouiCOM.EditText Scrap = (SAPbouiCOM.EditText)frm.Items.Item("FScrapEdt").Specific;
        SAPbouiCOM.EditText Phan = (SAPbouiCOM.EditText)frm.Items.Item("FPhanEdt").Specific;
        SAPbouiCOM.EditText Yd = (SAPbouiCOM.EditText)frm.Items.Item("FYdEdt").Specific;
        SAPbouiCOM.EditText CoPrYd = (SAPbouiCOM.EditText)frm.Items.Item("FCoPrYdEdt").Specific;
        SAPbouiCOM.EditText ByPrYd = (SAPbouiCOM.EditText)frm.Items.Item("FByPrYdEdt").Specific;
        SAPbouiCOM.EditText ScYd = (SAPbouiCOM.EditText)frm.Items.Item("FScYdEdt").Specific;

        // Naming OITB as the table makes SetBound bind the field to a DB data source column, so
        // the value loads and saves with the form's record.
        Items.DataBind.SetBound(true, "OITB", "U_ItemsFml");
        // The editable attribute is turned back on for the same mode mask that BindUDS turned off.
        // This undoes its lock, and the Enabled line that follows reopens input at once.
        frm.Items.Item("FItemsEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FItemsEdt").Enabled = true;
        CoProd.DataBind.SetBound(true, "OITB", "U_CoPrFml");
        frm.Items.Item("FCoProdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FCoProdEdt").Enabled = true;
        Scrap.DataBind.SetBound(true, "OITB", "U_ScrapFml");
        frm.Items.Item("FScrapEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FScrapEdt").Enabled = true;
        Phan.DataBind.SetBound(true, "OITB", "U_PhanFml");
        frm.Items.Item("FPhanEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FPhanEdt").Enabled = true;
        Yd.DataBind.SetBound(true, "OITB", "U_YieldFml");
        frm.Items.Item("FYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FYdEdt").Enabled = true;
        CoPrYd.DataBind.SetBound(true, "OITB", "U_CoPrYFml");
        frm.Items.Item("FCoPrYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FCoPrYdEdt").Enabled = true;
        ByPrYd.DataBind.SetBound(true, "OITB", "U_ByPrYFml");
        frm.Items.Item("FByPrYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FByPrYdEdt").Enabled = true;
        ScYd.DataBind.SetBound(true, "OITB", "U_ScrYFml");
        frm.Items.Item("FScYdEdt").SetAutoManagedAttribute(SAPbouiCOM.BoAutoManagedAttr.ama_Editable, 1, SAPbouiCOM.BoModeVisualBehavior.mvb_True);
        frm.Items.Item("FScYdEdt").Enabled = true;


      }
      catch (Exception)
      {
        throw;
      }
    }
  }
}
