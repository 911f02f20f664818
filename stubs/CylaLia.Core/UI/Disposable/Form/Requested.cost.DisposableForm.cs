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
