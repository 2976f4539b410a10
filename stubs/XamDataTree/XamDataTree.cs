// Stand-in for the runtime control assembly InfragisticsWPF4.Controls.Menus.XamDataTree.v19.1,
// the maker's own product, not to be had. WPF does not load under Mono, so this XamDataTree
// derives from no WPF type and has no bool? or enum? property: only the one property that the
// design assembly is shown with.
namespace Infragistics.Controls.Menus
{
    public class XamDataTree
    {
        public System.Collections.IEnumerable ItemsSource { get; set; }
    }
}
