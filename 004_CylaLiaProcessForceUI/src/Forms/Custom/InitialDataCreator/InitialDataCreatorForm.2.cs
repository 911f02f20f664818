/*
 * Sets up an initial-data entry form when it opens: it attaches record browsing, adds four user
 * data sources (one short-text field and three date fields), pins the form to the top-left corner
 * and fills many combo boxes with value/description pairs. All of the work happens once, inside
 * InitializeForm, after the base initializer has run. Most combo boxes are filled by a SELECT
 * against a master-data table, whose WHERE clause comes from GeneralFilters.GetBaseFilter. The
 * warehouse list is unfiltered, and the employee-type list is built from two fixed constants
 * rather than a query.
 */
using System;
using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Forms.Menu;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Accessors;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.UI.Logging;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using LogLevel = CylaLia.Core.Common.LogLevel;

namespace CylaLia.ProcessForce.UI.Forms.Custom.InitialDataCreator
{
    /// <summary>
    /// The attribute links this class to the form type "DORBEFEN_IDCF" and its XML layout file,
    /// together with the listed string entry and the two licence types named here.
    /// </summary>
    [LoadForm("DORBEFEN_IDCF",
              "UI/Forms/Custom/InitialDataCreator/DORBEFEN_InitialDataCreatorForm.xml",
              new string[] {"DORBEFEN_15"},
              RequiredLicenceType.UI,
              RequiredLicenceType.Base)]
    internal class InitialDataCreatorForm : AbstractFormInitializer
    {
        // Holds no state of its own and only hands the application to the base class.
        public InitialDataCreatorForm(Application application) : base(application)
        {
            
        }

        // Every step after the base call relies on the form items and data sources named in the
        // XML layout. The combo boxes are filled with fresh database reads each time this runs.
        public override void InitializeForm(Form form)
        {
            
            // The base initializer runs first, so anything it prepares for the form exists before
            // the data sources and lists below are added.
            base.InitializeForm(form);
            form.DataBrowser.DataSource = DBDataSource.WithStatement;
            // Browsing moves between records by the field named in BROWSE_BY, using the
            // statement-based data source set on the line above.
            form.DataBrowser.BrowseBy = InitialDataCreatorProperties.BROWSE_BY;
            // Each user data source gets its property name, type, length 254, UID and a UDSAmount
            // value. Only the replace field is text; the next three are dates for the use-date
            // flag and the from/to range.
            form.DataSources.UserDataSources.Add(CreateUserDataSource(InitialDataCreatorProperties.REPLACE_DATA, BoDataType.dt_SHORT_TEXT, 254, UDSIds.REPLACE_DATA, UDSAmount.Replace));
            form.DataSources.UserDataSources.Add(CreateUserDataSource(InitialDataCreatorProperties.USE_DATE, BoDataType.dt_DATE, 254, UDSIds.USE_DATE, UDSAmount.UseDate));
            form.DataSources.UserDataSources.Add(CreateUserDataSource(InitialDataCreatorProperties.DATE_FROM, BoDataType.dt_DATE, 254, UDSIds.DATE_FROM, UDSAmount.From));
            form.DataSources.UserDataSources.Add(CreateUserDataSource(InitialDataCreatorProperties.DATE_TO, BoDataType.dt_DATE, 254, UDSIds.DATE_TO, UDSAmount.To));

            // UIAPIRawForm comes from the base class, and setting Left and Top to 0 places the
            // window in the top-left corner.
            UIAPIRawForm.Left = 0;
            UIAPIRawForm.Top = 0;
            
            // With AutoManaged on, the UI API enables or disables items according to the form
            // mode, instead of this code toggling them.
            form.AutoManaged = true;

            #region MasterData lists
            // Each combo's Specific object is cast to ComboBox. The cast fails if the XML gives
            // that UID a different item type.
            var itemList = (ComboBox) form.Items.Item(ItemsUIDs.MasterDataItemCode).Specific;
            // The filter text from GetBaseFilter is joined into the SQL string, so its result must
            // be a valid WHERE condition. Each item adds ItemCode as the value and ItemName as the
            // shown description.
            foreach (var item in CompanyService.GetAllRecords<Items>("SELECT \"ItemCode\", \"ItemName\" FROM OITM WHERE " + GeneralFilters.GetBaseFilter() + ";"))
                itemList.ValidValues.Add(item.ItemCode, item.ItemName);
            var scrapsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataScrap).Specific;
            // Scraps and rejections are both read from @DORBEFEN_OOPR with the same filter, so the
            // two lists offer the same codes.
            foreach (var item in CompanyService.GetAllRecords<OperationScraps>("SELECT * FROM \"@DORBEFEN_OOPR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                scrapsList.ValidValues.Add(item.Code, item.Name);
            // Rejections are read through a different record type, Rejections, although the query
            // and table match the scrap list above.
            var rejectionsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataRejection).Specific;
            foreach (var item in CompanyService.GetAllRecords<Rejections>("SELECT * FROM \"@DORBEFEN_OOPR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                rejectionsList.ValidValues.Add(item.Code, item.Name);
            var bomsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataBillOfMaterials).Specific;
            // Bills of materials show Code as the value and Name as the description, like most of
            // the lists below.
            foreach (var item in CompanyService.GetAllRecords<Boms>("SELECT * FROM \"@DORBEFEN_OBOM\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                bomsList.ValidValues.Add(item.Code, item.Name);
            var warehousesList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataWarehouse).Specific;
            // Warehouses are the only queried list read without GetBaseFilter, so every OWHS row
            // is fetched.
            foreach (var item in CompanyService.GetAllRecords<Warehouses>("SELECT * FROM OWHS;"))
            { 
                // Rows whose Code is "-1" are left out of the list. All other warehouses are
                // added.
                if (item.Code != "-1")
                    warehousesList.ValidValues.Add(item.Code, item.Name);
            }
            var productionOrdersList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataProductionOrder).Specific;
            foreach (var item in CompanyService.GetAllRecords<Orders>("SELECT * FROM \"@DORBEFEN_OORD\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
            {
                // Production orders use Code as both value and description, so users see codes
                // rather than names.
                productionOrdersList.ValidValues.Add(item.Code, item.Code);
            }
            var shopsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataShop).Specific;
            foreach (var item in CompanyService.GetAllRecords<Shops>("SELECT * FROM \"@DORBEFEN_OSHP\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                shopsList.ValidValues.Add(item.Code, item.Name);
            var shopGroupsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataShopGroup).Specific;
            // Shop groups, production centers, capacity groups and capacities below all follow the
            // same pattern: a filtered table read, then Code/Name pairs.
            foreach (var item in CompanyService.GetAllRecords<ShopGroups>("SELECT * FROM \"@DORBEFEN_OSGR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                shopGroupsList.ValidValues.Add(item.Code,  item.Name);
            var productionCenterList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataProductionCenter).Specific;
            foreach (var item in CompanyService.GetAllRecords<ProductionCenters>("SELECT * FROM \"@DORBEFEN_OPCE\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                productionCenterList.ValidValues.Add(item.Code, item.Name);
            var capacityGroupsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataCapacityGroup).Specific;
            foreach (var item in CompanyService.GetAllRecords<CapacityGroups>("SELECT * FROM \"@DORBEFEN_OCGR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                capacityGroupsList.ValidValues.Add(item.Code, item.Name);
            var capaciesList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataCapacity).Specific;
            foreach (var item in CompanyService.GetAllRecords<Capacities>("SELECT * FROM \"@DORBEFEN_OCAP\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                capaciesList.ValidValues.Add(item.Code, item.Name);
            var processesList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataProcess).Specific;
            foreach (var item in CompanyService.GetAllRecords<Processes>("SELECT * FROM \"@DORBEFEN_OPRC\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                processesList.ValidValues.Add(item.Code, item.Name);
            var processGroupsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataProcessGroup).Specific;
            // Process groups are read from @DORBEFEN_OBPR, not from the @DORBEFEN_OPRC table used
            // for processes just above.
            foreach (var item in CompanyService.GetAllRecords<ProcessGroups>("SELECT * FROM \"@DORBEFEN_OBPR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                processGroupsList.ValidValues.Add(item.Code, item.Name);
            var incomePaymentList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataIncomePaymentMethod).Specific;
            foreach (var item in CompanyService.GetAllRecords<IncomePaymentMethod>("SELECT * FROM \"@DORBEFEN_OSPY\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                incomePaymentList.ValidValues.Add(item.Code, item.Name);
            var jobClassList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataJobClass).Specific;
            // Job classes fill the list from JobCode and JobName instead of Code and Name,
            // although the WHERE clause still filters on "Code".
            foreach (var item in CompanyService.GetAllRecords<JobClass>("SELECT * FROM \"@DORBEFEN_OCLS\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                jobClassList.ValidValues.Add(item.JobCode, item.JobName);
            var jobTemplateList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataJobTemplate).Specific;
            // Job templates use the same JobCode/JobName pairing as job classes.
            foreach (var item in CompanyService.GetAllRecords<JobTemplate>("SELECT * FROM \"@DORBEFEN_OJTP\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                jobTemplateList.ValidValues.Add(item.JobCode, item.JobName);
            var costCalculationsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataCostCalculation).Specific;
            foreach (var item in CompanyService.GetAllRecords<CostCalculation>("SELECT * FROM \"@DORBEFEN_OCTC\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                costCalculationsList.ValidValues.Add(item.Code, item.Name);
            var costCalculationGroupList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataCostCalculationGroup).Specific;
            foreach (var item in CompanyService.GetAllRecords<CostCalculationGroup>("SELECT * FROM \"@DORBEFEN_OCCG\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                costCalculationGroupList.ValidValues.Add(item.Code, item.Name);
            // Resource types fill a list covering all resource kinds, read from @DORBEFEN_ORST.
            var resourceTypes = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataAllResourceType).Specific;
            // Only the Code/Name pair of each resource type is kept in the combo.
            foreach (var item in CompanyService.GetAllRecords<ResourceType>("SELECT * FROM \"@DORBEFEN_ORST\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                resourceTypes.ValidValues.Add(item.Code, item.Name);
            var employeeGroupsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataEmployeeGroup).Specific;
            foreach (var item in CompanyService.GetAllRecords<EmployeeGroups>("SELECT * FROM \"@DORBEFEN_OEGR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                employeeGroupsList.ValidValues.Add(item.Code, item.Name);
            var employeesList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataEmployee).Specific;
            // Employees and employee groups come from separate tables, so the two lists are not
            // linked by anything in this method.
            foreach (var item in CompanyService.GetAllRecords<Employee>("SELECT * FROM \"@DORBEFEN_OEMP\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                employeesList.ValidValues.Add(item.Code, item.Name);
            var toolGroupsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataToolGroup).Specific;
            foreach (var item in CompanyService.GetAllRecords<ToolGroups>("SELECT * FROM \"@DORBEFEN_OTGR\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                toolGroupsList.ValidValues.Add(item.Code, item.Name);
            var toolsList = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataTools).Specific;
            // Tools are filled from @DORBEFEN_OTOL after tool groups, in the same Code/Name form.
            foreach (var item in CompanyService.GetAllRecords<Tools>("SELECT * FROM \"@DORBEFEN_OTOL\" WHERE " + GeneralFilters.GetBaseFilter("\"Code\"") + ";"))
                toolsList.ValidValues.Add(item.Code, item.Name);
            // Employee types are not read from the database: the list always holds exactly two
            // entries.
            var employeeTypes = (ComboBox)form.Items.Item(ItemsUIDs.MasterDataEmployeeType).Specific;
            // The value is the constant from PF_MasterDataConstants. The description is a
            // localized resource string looked up by key, with an empty argument array, so no
            // placeholders are filled.
            employeeTypes.ValidValues.Add(PF_MasterDataConstants.EmployeeInPosition, Stage.Instance.Resources.GetResource("EmployeeInPosition", new string[] { }));
            employeeTypes.ValidValues.Add(PF_MasterDataConstants.EmployeeInTeam, Stage.Instance.Resources.GetResource("EmployeeInTeam", new string[] { }));
            #endregion
        }
    }
}
