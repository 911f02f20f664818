// Stand-in for the ERP client's UI API (SAPbouiCOM): the client's own screens that the add-on extends, as a
// registry (form type, menu entry, title, business object, layout, tables). A screen's layout is a client
// batch XML file (ClientScreens/<Layout>.xml in the program's folder) with only the items the add-on names.
// A screen opens from its menu entry (and so from ActivateMenuItem), from Application.OpenForm and from a
// link arrow to its object, with the load events as any form; its records are read and written through the
// DI stand-in's object of that type (ClientRecords).
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace SAPbouiCOM
{
    /// <summary>A client screen: its form type, menu entry, title, object (the DI object type too), the element
    /// that names the key in the object key, the layout file, the header table and the line tables.</summary>
    internal sealed class ClientScreen
    {
        internal string Name;
        internal string FormType;
        internal string Menu;
        internal string Title;
        internal string ObjectType;
        internal string KeyName;
        internal string Layout;
        internal string Header;
        internal string[] Lines = new string[0];
        /// <summary>Whether the screen opens in find mode (master data), else in add mode.</summary>
        internal bool OpensInFind;
        /// <summary>A button of the screen's own that runs the find, besides OK (1).</summary>
        internal string FindButton;
    }

    internal static class ClientScreens
    {
        internal static readonly List<ClientScreen> All = new List<ClientScreen>
        {
            new ClientScreen { Name = "ItemMasterData", FormType = "150", Menu = "3073", Title = "Item Master Data", ObjectType = "4", KeyName = "ItemCode", Header = "OITM", Lines = new[] { "OITW", "ITM2" }, OpensInFind = true },
            new ClientScreen { Name = "Warehouses", FormType = "62", Menu = "11265", Title = "Warehouses - Setup", ObjectType = "64", KeyName = "WarehouseCode", Header = "OWHS" },
            new ClientScreen { Name = "EmployeeMasterData", FormType = "60100", Menu = "3590", Title = "Employee Master Data", ObjectType = "171", KeyName = "EmployeeID", Header = "OHEM", OpensInFind = true },
            new ClientScreen { Name = "GeneralSettings", FormType = "138", Menu = "8199", Title = "General Settings" },
            new ClientScreen { Name = "ItemGroups", FormType = "63", Menu = "11264", Title = "Item Groups - Setup", ObjectType = "52", KeyName = "Number", Header = "OITB" },
            new ClientScreen { Name = "BusinessPartnerMasterData", FormType = "134", Menu = "2561", Title = "Business Partner Master Data", ObjectType = "2", KeyName = "CardCode", Header = "OCRD", OpensInFind = true },
            new ClientScreen { Name = "Users", FormType = "20700", Menu = "8451", Title = "Users - Setup", ObjectType = "12", KeyName = "InternalKey", Header = "OUSR" },
            new ClientScreen { Name = "BatchDetails", FormType = "65053", Menu = "12290", Title = "Batch Details", ObjectType = "10000044", KeyName = "DocEntry", Header = "OBTN", OpensInFind = true, FindButton = "37" },
            new ClientScreen { Name = "SerialNumberDetails", FormType = "65051", Menu = "12291", Title = "Serial Number Details", ObjectType = "10000045", KeyName = "DocEntry", Header = "OSRN", OpensInFind = true },
            new ClientScreen { Name = "EquipmentCard", FormType = "60150", Menu = "3591", Title = "Customer Equipment Card", ObjectType = "176", KeyName = "EquipmentCardNum", Header = "OINS", OpensInFind = true },
        };

        internal static ClientScreen ByMenu(string uid) => All.FirstOrDefault(s => s.Menu == uid);

        internal static ClientScreen ByObject(string objectType) => All.FirstOrDefault(s => s.ObjectType != null && s.ObjectType == objectType);

        /// <summary>The client screen a form is, when it is one bound to the screen's object.</summary>
        internal static ClientScreen Of(Form form) =>
            All.FirstOrDefault(s => s.FormType == form.TypeEx && s.ObjectType != null && s.ObjectType == form.BusinessObject?.Type);

        /// <summary>The screens' entries in the client's menu (an entry the client already lists takes the screen's title).</summary>
        internal static void Build(Application app, MenuItem modules)
        {
            foreach (var s in All)
            {
                if (app.Menus.Exists(s.Menu)) app.Menus.Item(s.Menu).String = s.Title;
                else modules.SubMenus.AddEx(new MenuCreationParams { UniqueID = s.Menu, String = s.Title, Type = BoMenuType.mt_STRING });
            }
        }

        /// <summary>Opens the screen from its layout (load events before and after); with a key, that record is loaded.</summary>
        internal static Form Open(Application app, ClientScreen s, string key = null)
        {
            var path = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "ClientScreens", (s.Layout ?? s.Name) + ".xml");
            var root = XElement.Parse(File.ReadAllText(path));
            var x = root.Descendants("form").First();
            x.SetAttributeValue("FormType", s.FormType);
            x.SetAttributeValue("title", s.Title);
            x.SetAttributeValue("ObjectType", s.ObjectType);
            if (s.ObjectType != null)
                x.SetAttributeValue("mode", (int)(s.OpensInFind && string.IsNullOrEmpty(key) ? BoFormMode.fm_FIND_MODE : BoFormMode.fm_ADD_MODE));
            var form = FormXml.LoadForms(app, root.ToString(), null).FirstOrDefault();
            if (form != null && !form.Closed && s.ObjectType != null && !string.IsNullOrEmpty(key)) FormData.Load(form, key);
            return form;
        }
    }
}
