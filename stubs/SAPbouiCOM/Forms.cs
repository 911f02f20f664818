// Stand-in for the ERP client's UI API (SAPbouiCOM): the open forms of the client and a form.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace SAPbouiCOM
{
    /// <summary>The forms open in the client, oldest first.</summary>
    public partial class Forms : IEnumerable
    {
        private readonly Application application;
        private readonly List<Form> open = new List<Form>();
        private int nextUid = 1;

        internal Forms(Application application)
        {
            this.application = application;
        }

        public int Count => open.Count;

        /// <summary>The form the user works in: the one activated last.</summary>
        public Form ActiveForm
        {
            get
            {
                var form = Active;
                if (form == null)
                    throw new ComException("Form - No active form");
                return form;
            }
        }

        internal Form Active { get; set; }

        internal const string MainMenuUid = "MainMenu";

        /// <summary>A form by its UID (string) or position (int).</summary>
        public Form Item(object Index)
        {
            if (Index is int i)
            {
                if (i < 0 || i >= open.Count) throw new ComException("Form - Invalid Form index: " + i);
                return open[i];
            }
            var uid = Convert.ToString(Index);
            var form = open.FirstOrDefault(f => f.UniqueID == uid);
            if (form == null) throw new ComException("Form - Invalid Form: " + uid);
            return form;
        }

        /// <summary>The newest open form of a type and instance number (1 = the first open one of that type).</summary>
        public Form GetForm(string Type, int Count)
        {
            var ofType = open.Where(f => f.TypeEx == Type).ToList();
            if (Count < 1 || Count > ofType.Count) throw new ComException("Form - Not found: " + Type);
            return ofType[Count - 1];
        }

        public Form GetFormByTypeAndCount(int Type, int Count)
        {
            return GetForm(Type.ToString(), Count);
        }

        /// <summary>Adds a form from creation parameters; XmlData, when given, holds the form in the client's batch XML.</summary>
        public Form AddEx(FormCreationParams creationPackage)
        {
            if (!string.IsNullOrEmpty(creationPackage.XmlData))
            {
                var loaded = FormXml.LoadForms(application, creationPackage.XmlData, creationPackage);
                if (loaded.Count == 0) throw new ComException("Form - XML holds no form");
                return loaded[0];
            }
            var form = Create(creationPackage.UniqueID, creationPackage.FormType);
            form.BorderStyle = creationPackage.BorderStyle;
            if (!string.IsNullOrEmpty(creationPackage.ObjectType))
                form.SetBusinessObject(creationPackage.ObjectType);
            Show(form);
            return form;
        }

        public Form Add(string FormType, BoFormTypes Type = BoFormTypes.ft_Fixed, int Count = -1)
        {
            var form = Create(null, FormType);
            Show(form);
            return form;
        }

        public IEnumerator GetEnumerator() => open.ToList().GetEnumerator();

        internal IEnumerable<Form> All => open;

        /// <summary>A new form of the type, not yet shown; the UID is generated when none is given.</summary>
        internal Form Create(string uid, string formType)
        {
            if (string.IsNullOrEmpty(uid))
                uid = "F_" + nextUid++;
            if (open.Any(f => f.UniqueID == uid))
                throw new ComException("Form - Already exists: " + uid);
            var form = new Form(application, uid, formType ?? string.Empty);
            form.TypeCount = open.Count(f => f.TypeEx == form.TypeEx) + 1;
            open.Add(form);
            return form;
        }

        /// <summary>A created form is loaded (a client screen of no object with its records): the load event before (a handler can stop the load) and after, the form
        /// is drawn (resize after); when it shows, it becomes the active form.</summary>
        internal void Show(Form form)
        {
            ClientScreens.Loading(form);
            if (!application.RaiseItemEvent(form.UniqueID, ItemEvent.For(form, BoEventTypes.et_FORM_LOAD, true)))
            {
                Client.Print("REFUSED: FORM_LOAD " + form.UniqueID);
                form.MarkClosed();
                open.Remove(form);
                return;
            }
            // A handler closed it in its load before (the add-on's screen that takes the client's place).
            if (form.Closed) return;
            // The form takes its starting mode once the add-on's load before has added its items: they follow their auto-managed attributes.
            foreach (var item in form.Items.All) item.ApplyAutoManaged(form.Mode);
            form.Loaded = true;
            application.RaiseItemEvent(form.UniqueID, ItemEvent.For(form, BoEventTypes.et_FORM_LOAD, false));
            application.RaiseItemEvent(form.UniqueID, ItemEvent.For(form, BoEventTypes.et_FORM_RESIZE, false));
            if (form.Visible) Activate(form);
        }

        internal void Activate(Form form)
        {
            if (Active == form || !open.Contains(form) || !form.Visible) return;
            var previous = Active;
            Active = form;
            if (previous != null && open.Contains(previous))
                application.RaiseItemEvent(previous.UniqueID, ItemEvent.For(previous, BoEventTypes.et_FORM_DEACTIVATE, false));
            application.RaiseItemEvent(form.UniqueID, ItemEvent.For(form, BoEventTypes.et_FORM_ACTIVATE, false));
        }

        internal void Remove(Form form)
        {
            open.Remove(form);
            if (Active == form) Active = null;
        }

        /// <summary>After a form closed, the newest form that shows becomes active.</summary>
        internal void ActivateNext()
        {
            if (Active != null) return;
            var next = open.LastOrDefault(f => f.Visible);
            if (next != null) Activate(next);
        }

        /// <summary>A form by UID, or the newest open form of that type; null when none.</summary>
        internal Form Find(string uidOrType)
        {
            return open.FirstOrDefault(f => f.UniqueID == uidOrType)
                ?? open.LastOrDefault(f => f.TypeEx == uidOrType);
        }
    }

    public enum BoFormTypes
    {
        ft_Fixed = 0,
        ft_Sizable = 1,
        ft_Floating = 2,
    }

    /// <summary>The parameters of a new form.</summary>
    public partial class FormCreationParams
    {
        public string UniqueID { get; set; }
        public string FormType { get; set; }
        public string XmlData { get; set; }
        public string ObjectType { get; set; }
        public BoFormBorderStyle BorderStyle { get; set; } = BoFormBorderStyle.fbs_Sizable;
        public bool Modality { get; set; }
    }

    /// <summary>An open form: its items, data sources, choose-from-lists, mode and business object.</summary>
    public partial class Form : IForm
    {
        private readonly Application application;
        private BoFormMode mode = BoFormMode.fm_OK_MODE;
        private int freezeCount;

        internal Form(Application application, string uid, string typeEx)
        {
            this.application = application;
            UniqueID = uid;
            TypeEx = typeEx;
            Items = new Items(this);
            DataSources = new DataSource(this);
            ChooseFromLists = new ChooseFromListCollection(this);
            Menu = new Menus(application, this);
            Settings = new FormSettings();
            Title = string.Empty;
            Visible = true;
            SupportedModes = -1;
            AutoManaged = false;
        }

        internal Application App => application;

        public string UniqueID { get; }
        public string TypeEx { get; }
        public int Type => int.TryParse(TypeEx, out var n) ? n : 0;
        public int TypeCount { get; internal set; }
        public string Title { get; set; }
        public Items Items { get; }
        public DataSource DataSources { get; }
        public ChooseFromListCollection ChooseFromLists { get; }
        public Menus Menu { get; }
        public FormSettings Settings { get; }
        public BusinessObject BusinessObject { get; private set; }
        /// <summary>Whether the form shows; a form that comes to show becomes the active form.</summary>
        public bool Visible
        {
            get => visible;
            set
            {
                bool shows = value && !visible;
                visible = value;
                if (shows && Loaded && !Closed) application.Forms.Activate(this);
            }
        }

        private bool visible;

        /// <summary>Whether the client has loaded the form (its load event is raised).</summary>
        internal bool Loaded { get; set; }

        /// <summary>Whether the form shows (the same as Visible here).</summary>
        public bool VisibleEx
        {
            get => Visible;
            set => Visible = value;
        }

        /// <summary>The report type the form prints with.</summary>
        public string ReportType { get; set; } = string.Empty;

        /// <summary>Lets the user's formatted searches run on the form's fields.</summary>
        public void EnableFormatSearch()
        {
        }
        public bool Selected => application.Forms.Active == this;
        public int PaneLevel { get; set; }
        public int Left { get; set; }
        public int Top { get; set; }
        public int Width { get; set; } = 400;
        public int Height { get; set; } = 300;
        public int ClientWidth { get; set; } = 390;
        public int ClientHeight { get; set; } = 270;
        public bool AutoManaged { get; set; }
        public int SupportedModes { get; set; }
        public string DefButton { get; set; }
        public string ActiveItem { get; set; }
        /// <summary>The field (item, column, row) whose typed value a handler refused: the cursor stays there.</summary>
        internal (string Item, string Col, int Row)? Refused { get; set; }
        public BoFormStateEnum State { get; set; } = BoFormStateEnum.fs_Restore;
        public BoFormBorderStyle BorderStyle { get; internal set; } = BoFormBorderStyle.fbs_Sizable;
        public bool Modal { get; internal set; }
        internal bool Frozen => freezeCount > 0;
        internal bool Closed { get; private set; }

        public BoFormMode Mode
        {
            get => mode;
            set
            {
                // Add mode set again (on a form already in it) clears the form to a new record, as the client does.
                if (mode == value && value != BoFormMode.fm_ADD_MODE) return;
                SetModeQuietly(value);
                FormModes.OnModeSet(this, value);
            }
        }

        /// <summary>Sets the mode without the client's own work for it (clearing, record loading); button 1 takes the mode's caption.</summary>
        internal void SetModeQuietly(BoFormMode value)
        {
            mode = value;
            FormModes.Relabel(this);
        }

        public void Freeze(bool freeze)
        {
            if (freeze) freezeCount++;
            else if (freezeCount > 0) freezeCount--;
        }

        public void Update()
        {
        }

        public void Refresh()
        {
        }

        public void Select()
        {
            application.Forms.Activate(this);
        }

        public void Resize(int lWidth, int lHeight)
        {
            Width += lWidth;
            Height += lHeight;
            ClientWidth += lWidth;
            ClientHeight += lHeight;
        }

        /// <summary>Closes the form as the user would: close event before and after, unload after.</summary>
        public void Close()
        {
            FormModes.CloseForm(this, raiseBefore: true);
        }

        internal void MarkClosed()
        {
            Closed = true;
        }

        public void EnableMenu(string MenuUID, bool EnableFlag)
        {
            if (EnableFlag) disabledMenus.Remove(MenuUID);
            else disabledMenus.Add(MenuUID);
        }

        private readonly HashSet<string> disabledMenus = new HashSet<string>();

        internal bool IsMenuEnabled(string menuUid) => !disabledMenus.Contains(menuUid);

        public string GetAsXML()
        {
            return FormXml.Write(this);
        }

        internal void SetBusinessObject(string objectType)
        {
            BusinessObject = new BusinessObject(this, objectType);
        }
    }

    public partial interface IForm
    {
        string UniqueID { get; }
        string TypeEx { get; }
        BoFormMode Mode { get; set; }
        Items Items { get; }
        void Select();
        void Close();
        void Freeze(bool freeze);
    }

    /// <summary>The business object (UDO or client object) a form is bound to.</summary>
    public partial class BusinessObject
    {
        private readonly Form form;

        internal BusinessObject(Form form, string type)
        {
            this.form = form;
            Type = type;
        }

        public string Type { get; }

        /// <summary>The key of the record the form shows, as the client writes it in XML.</summary>
        public string Key { get; internal set; }

        /// <summary>The object's header table (without @), once looked up.</summary>
        internal string MainTable { get; set; }
    }

    /// <summary>The form settings (the form's column settings dialog).</summary>
    public partial class FormSettings
    {
        public bool Enabled { get; set; } = true;
        public string MatrixUID { get; set; }
    }
}
