using System;
using System.Management;
using System.Windows;

namespace ConfiguratorUI
{
    public partial class RestorePointWindow : Window
    {
        public RestorePointWindow()
        {
            InitializeComponent();
        }

        // The owner's flag is cleared when the dialog opens, so only a restore point created
        // in this dialog sets it. Cancel and the title-bar X both leave it false.
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ((MainWindow)Owner).restorePointCreated = false;
        }

        private void CreateButton_Click(object sender, RoutedEventArgs e)
        {
            bool wasRestorePointCreated = false;
            try
            {
                using (ManagementClass systemRestore = new ManagementClass("root\\default", "SystemRestore", null))
                {
                    ManagementBaseObject args = systemRestore.GetMethodParameters("CreateRestorePoint");
                    args["Description"] = "CNC PC Configurator";
                    // 12 is MODIFY_SETTINGS and 100 is BEGIN_SYSTEM_CHANGE. A ReturnValue of 0
                    // means the restore point was created.
                    args["RestorePointType"] = 12;
                    args["EventType"] = 100;
                    ManagementBaseObject result = systemRestore.InvokeMethod("CreateRestorePoint", args, null);
                    wasRestorePointCreated = (uint)result["ReturnValue"] == 0;
                }
            }
            catch (Exception)
            {
                // Any WMI failure leaves wasRestorePointCreated false.
            }
            if (wasRestorePointCreated)
            {
                ((MainWindow)Owner).restorePointCreated = true;
                Close();
            }
            else
            {
                RestorePointMessage.Text = "The restore point could not be created. Make sure System Protection is turned on for the system drive, then try again.";
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
