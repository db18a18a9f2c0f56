/*
 * Builds an HTTP URL prefix for a port, and reads or writes port numbers kept as string values
 * under one LocalMachine registry key. Each getter opens the key read-only, keeps "-1" when the
 * key or value is missing, closes the key in finally, and then parses the text. A non-numeric
 * stored string therefore makes int.Parse throw after the key is already closed. The setter
 * creates the key if it is absent and writes the port as text.
 */
using System;
using System.Windows;

namespace BCCLib
{
    public class ReserveUrl
    {
        private static string RegKey = @"SOFTWARE\THREE ACE\BC Converter";
        private static string RegPortView = "PortView";
        private static string RegPortRes = "PortRes";

        public static string CreateNetshUrl(int portNum)
        {
            return string.Format("http://*:{0}/BCC/", portNum.ToString());
        }

        /// <summary>
        /// 表示専用ポート番号取得
        /// </summary>
        public static int GetRegPortView()
        {
            Microsoft.Win32.RegistryKey rk = null;
            string ret = "-1";
            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegKey);

                // The cast requires the value to be stored as a string (REG_SZ); a DWORD value
                // throws InvalidCastException. A missing key or value leaves the "-1" default.
                ret = (string)rk?.GetValue(RegPortView) ?? ret;
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                    rk = null;
                }
            }
            return int.Parse(ret);
        }

        /// <summary>
        /// 結果取得専用ポート番号取得
        /// </summary>
        public static int GetRegPortRes()
        {
            Microsoft.Win32.RegistryKey rk = null;
            string ret = "-1";
            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(RegKey);

                // As in GetRegPortView, a missing key or value makes this return -1.
                ret = (string)rk?.GetValue(RegPortRes) ?? ret;
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                    rk = null;
                }
            }
            return int.Parse(ret);
        }

        /// <summary>
        /// 結果取得専用ポート番号設定
        /// </summary>
        public static void SetRegPortRes(int port)
        {
            Microsoft.Win32.RegistryKey rk = null;
            try
            {
                rk = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(RegKey);

                // The port is written as a string so the getters' (string) cast succeeds when they
                // read it back.
                rk.SetValue(RegPortRes, port.ToString());
            }
            finally
            {
                if (rk != null)
                {
                    rk.Close();
                    rk = null;
                }
            }
        }
    }
}
