// Stand-in for the Syncfusion WPF ribbon controls (paid licence, not served here): plain WPF
// controls with only the members that this program's code and XAML use.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.syncfusion.com/wpf", "Syncfusion.Windows.Tools.Controls")]

namespace Syncfusion.Windows.Tools.Controls
{
    public class RibbonWindow : Window
    {
    }

    /// <summary>
    /// A tab strip; BackStageButton is a button that this stand-in never shows.
    /// </summary>
    public class Ribbon : TabControl
    {
        public Button BackStageButton { get; } = new Button();
    }

    public class RibbonTab : TabItem
    {
    }

    public class RibbonBar : ToolBar
    {
    }

    public class RibbonButton : Button
    {
    }
}
