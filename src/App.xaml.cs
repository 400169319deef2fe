using System.Windows;

namespace ConfiguratorUI
{
    public partial class App : Application
    {
    }
}
