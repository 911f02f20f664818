// Stand-in for the DlhSoft PERT component licensing calls the add-on makes
// (DlhSoft.Windows.Controls.Pert.Licensing). SetLicense keeps the key it is given and checks nothing.
namespace DlhSoft.Windows.Controls.Pert.Licensing
{
    public sealed class PertChartView : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
    public sealed class NetworkDiagramView : DlhSoft.Windows.Controls.Licensing.LicenseHolder { }
}
