/*
 * On load, the window reserves an HTTP URL ACL for the port from ReserveUrl.GetRegPortView and
 * adds an inbound TCP firewall rule named "BC Converter" for it, each through a separate cmd shell
 * started from ComSpec. When a previously reserved port is stored, each command first deletes the
 * old entry. Both results are shown in tb_info, and the view port is then saved as the reserved
 * port.
 */
namespace ReserveUrlTool
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Diagnostics;
    using System.Security.Principal;
    using BCCLib;

    
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            this.InitializeComponent();
        }

        private void mainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on the UI thread and blocks it until both cmd processes exit, so the window
            // does not respond until then.
            ReserveUrlCmd();
        }

        private void btn_close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ReserveUrlCmd()
        {
            try
            {
                // The outer finally restores the arrow cursor even if a registry read or the final
                // save throws.
                this.Cursor = Cursors.Wait;
                int nPortView = ReserveUrl.GetRegPortView();
                int nPortReserved = ReserveUrl.GetRegPortRes();
                Process procCmd = null;
                // The same start info is reused for the firewall command; only Arguments changes.
                ProcessStartInfo psi = new ProcessStartInfo();
                psi.FileName = System.Environment.GetEnvironmentVariable("ComSpec");
                psi.UseShellExecute = true;
                psi.CreateNoWindow = false;

                try
                {
                    // Example: reserved 8080 and view 8081 give a delete of the 8080 URL, then an
                    // add for 8081; with & the add runs even if the delete fails.
                    if (nPortReserved > 0)
                    {
                        psi.Arguments = string.Format("/c netsh http delete urlacl url={0} & netsh http add urlacl url={1} user=everyone listen=yes delegate=yes"
                            , ReserveUrl.CreateNetshUrl(nPortReserved)
                            , ReserveUrl.CreateNetshUrl(nPortView));
                    }
                    else
                    {
                        psi.Arguments = string.Format("/c netsh http add urlacl url={0} user=everyone listen=yes delegate=yes"
                            , ReserveUrl.CreateNetshUrl(nPortView));
                    }

                    // A failure to start cmd lands in the catch; cmd exits with the code of the
                    // last netsh, the add, so a failed reservation shows the error message.
                    procCmd = Process.Start(psi);
                    procCmd.WaitForExit();

                    tb_info.Text = procCmd.ExitCode == 0 ? ReserveUrlTool.Properties.Resources.MsgSucUrlCmd : ReserveUrlTool.Properties.Resources.MsgErrUrlCmd;
                    procCmd.Dispose();
                }
                catch (Exception)
                {
                    tb_info.Text = ReserveUrlTool.Properties.Resources.MsgErrUrlCmd;
                }

                try
                {
                    if (nPortReserved > 0)
                    {
                        // Deletes the rule by name, whatever its port, then adds it again for the
                        // view port.
                        psi.Arguments = string.Format("/c netsh advfirewall firewall delete rule name=\"BC Converter\" & netsh advfirewall firewall add rule name=\"BC Converter\" dir=in action=allow protocol=TCP localport={0}"
                            , nPortView);
                    }
                    else
                    {
                        psi.Arguments = string.Format("/c netsh advfirewall firewall add rule name=\"BC Converter\" dir=in action=allow protocol=TCP localport={0}"
                            , nPortView);
                    }

                    procCmd = Process.Start(psi);
                    procCmd.WaitForExit();

                    // Appended after a blank line so the URL result above stays visible.
                    tb_info.Text += "\n\n" + (procCmd.ExitCode == 0 ? ReserveUrlTool.Properties.Resources.MsgSucFirewallCmd : ReserveUrlTool.Properties.Resources.MsgErrFirewallCmd);
                    procCmd.Dispose();
                }
                catch (Exception)
                {
                    tb_info.Text += "\n\n" + ReserveUrlTool.Properties.Resources.MsgErrFirewallCmd;
                }
                
                // Saved whatever the results above, so the next run deletes this port's
                // reservation before adding again.
                ReserveUrl.SetRegPortRes(nPortView);
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }
        }
    }
}
