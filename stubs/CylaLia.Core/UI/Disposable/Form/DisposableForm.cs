// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// A client form held for a using block: it stands for the form it wraps (converts both ways) and
// releases the form's COM reference when disposed; its items come wrapped (see DisposableItems).

using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.Core.UI.Disposable.Form
{
    public partial class DisposableForm : IDisposable
    {
        public DisposableForm(global::SAPbouiCOM.Form form)
        {
            SapForm = form;
        }

        public global::SAPbouiCOM.Form SapForm { get; private set; }

        public int Height { get => SapForm.Height; set => SapForm.Height = value; }

        public int Width { get => SapForm.Width; set => SapForm.Width = value; }

        public CylaLia.Core.UI.Disposable.Controls.DisposableItems Items => new CylaLia.Core.UI.Disposable.Controls.DisposableItems(SapForm.Items);

        public static implicit operator DisposableForm(global::SAPbouiCOM.Form form) => form == null ? null : new DisposableForm(form);

        public static implicit operator global::SAPbouiCOM.Form(DisposableForm form) => form?.SapForm;

        public void Dispose()
        {
            if (SapForm == null) return;
            Memory.ReleaseComObject(SapForm);
            SapForm = null;
        }
    }
}

// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// The members of the wrapped client form that the item costing screen reads and sets through its
// disposable wrapper.
namespace CylaLia.Core.UI.Disposable.Form
{
    public partial class DisposableForm
    {
        public string TypeEx => SapForm.TypeEx;

        public string UniqueID => SapForm.UniqueID;

        public global::SAPbouiCOM.BoFormMode Mode { get => SapForm.Mode; set => SapForm.Mode = value; }

        public int PaneLevel { get => SapForm.PaneLevel; set => SapForm.PaneLevel = value; }

        public bool VisibleEx { get => SapForm.VisibleEx; set => SapForm.VisibleEx = value; }

        public global::SAPbouiCOM.DataSource DataSources => SapForm.DataSources;

        public global::SAPbouiCOM.FormSettings Settings => SapForm.Settings;

        public void Freeze(bool newVal) => SapForm.Freeze(newVal);

        public void EnableFormatSearch() => SapForm.EnableFormatSearch();
    }
}
