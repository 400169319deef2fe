using System.Windows;

namespace ConfiguratorUI
{
    public partial class TBMessage : Window
    {
        public TBMessage()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
