/*
 * Holds static helpers for a Windows Forms app: a primary-screen orientation check, UTF-8 Base64
 * encode and decode with fallbacks, and a ClickOnce update check that asks before installing and
 * then restarts. VersionHelper reads the entry assembly's name and its three-part version, and can
 * hand them to ConfigHelper for storage.
 */
using System;
using System.Windows.Forms;

namespace QueuingSystemSDK
{
    public class Tools
    {
        public static bool IsLandScape
        {
            get
            {
                // Uses the working area, so taskbars are left out; a square area returns false.
                if (Screen.PrimaryScreen.WorkingArea.Width > Screen.PrimaryScreen.WorkingArea.Height)
                {
                    return true;
                }
                return false;
            }
        }


        /// <summary>
        /// For example, "ab" in UTF-8 gives "YWI=". The bytes are computed before the try, so a
        /// failure in GetBytes is not caught; only a failure in the conversion falls back to
        /// returning source unchanged.
        /// </summary>
        public static string EncodeBase64(System.Text.Encoding encode, string source)
        {
            string strResult = string.Empty;
            Byte[] bytIn = encode.GetBytes(source);
            try
            {
                strResult = Convert.ToBase64String(bytIn);
            }
            catch
            {
                strResult = source;
            }
            
            return strResult;
        } 

        public static string EncodeBase64(string source)
        {
            return EncodeBase64(System.Text.Encoding.UTF8, source);
        }

        public static string DecodeBase64(System.Text.Encoding encode,string source)
        {
            string strResult = string.Empty;
            // This call sits outside the try, so text that is not valid Base64 throws to the
            // caller; the fallback to source covers only the GetString step.
            Byte[] bytOut = Convert.FromBase64String(source);
            try
            {
                strResult = encode.GetString(bytOut);
            }
            catch
            {
                strResult = source;
            }

            return strResult;
        }

        public static string DecodeBase64(string source)
        {
            return DecodeBase64(System.Text.Encoding.UTF8, source);
        }
        /// <summary>
        /// Does nothing unless the app was deployed through ClickOnce; both CheckForUpdate and
        /// Update run synchronously on the caller's thread.
        /// </summary>
        public static void InstallUpdateSyncWithInfo(Form form)
        {
            if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
            {
                // Kept so the window title can be restored if the user turns down the update.
                string oldName = form.Text;
                System.Deployment.Application.ApplicationDeployment ad = System.Deployment.Application.ApplicationDeployment.CurrentDeployment;

                form.Text = "正在检测更新...";

                if (ad.CheckForUpdate())
                {
                    if (System.Windows.Forms.MessageBox.Show("检测到有新的版本可以进行更新,现在需要更新吗?", "选择是否要进行更新", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information) == System.Windows.Forms.DialogResult.Yes)
                    {
                        form.Text = "正在更新中";
                        // Update installs the new version first, and Restart then relaunches the
                        // app so that version runs.
                        ad.Update();
                        System.Windows.Forms.MessageBox.Show("更新完毕,将要重启程序!");
                        System.Windows.Forms.Application.Restart();
                    }
                    else
                    {
                        // The restored title gets the current ProductVersion added after the old
                        // text.
                        form.Text = oldName + " " + Application.ProductVersion;
                    }
                }
                else
                {
                    System.Windows.Forms.MessageBox.Show("并没有新的版本进行更新!");
                }

            }
        } 
    }

    public class VersionHelper
    {
        public static string EntryAssemblyVersion
        {
            get
            {
                System.Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                return string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
            }
        }

        public static string EntryAssemblyName
        {
            get
            {
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Name;
            }
        }

        public static void WriteVersionToFile()
        {
            try
            {
                // Stores the version under the entry assembly's name plus ".ver"; any exception is
                // swallowed, so a failed write leaves the caller unaware.
                ConfigHelper.SaveConfig(EntryAssemblyName + ".ver", EntryAssemblyVersion, false, false);
            }
            catch(Exception)
            { 
                 
            }
        }


        /// <summary>
        /// The ProductCode argument is not used; any exception while reading the version turns into
        /// an empty string.
        /// </summary>
        public static string GetVersion(string ProductCode)
        {
            try
            { 
                return EntryAssemblyVersion;
            }
            catch
            {
                return "";
            }
        }


    }
}
