/*
 * Static helpers for the Windows Phone runtime. They read an attribute of the App element from the
 * packaged app manifest, detect the dark theme through an application resource, and report network
 * availability and WiFi or cellular state from DeviceNetworkInformation. They also read the device
 * id and name from DeviceExtendedProperties and open the system connection settings. The methods
 * keep no state and can be called in any order. Only GetAppAttribute catches exceptions, turning
 * any failure into an empty string.
 */
using System;
using System.Xml;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Info;
using Microsoft.Phone.Tasks;
using System.IO.IsolatedStorage;
using System.Windows;

namespace AppMarket.Helpers
{
    public class PhoneHelper
    {
        private const string AppManifestName = "WMAppManifest.xml";
        private const string AppNodeName = "App";

        public static string GetAppAttribute(string attributeName)
        {
            try
            {
                // Load the app manifest and read the requested attribute
                XmlReaderSettings settings = new XmlReaderSettings();
                // XmlXapResolver lets XmlReader open the manifest by name as a file inside the
                // application package.
                settings.XmlResolver = new XmlXapResolver();
                using (XmlReader r = XmlReader.Create(AppManifestName, settings))
                {
                    // ReadToDescendant stops on the first App element; if there is none the reader
                    // ends up past the content, IsStartElement is false, and the FormatException
                    // below is caught and becomes "".
                    r.ReadToDescendant(AppNodeName);
                    if (r.IsStartElement())
                    {
                        // GetAttribute returns null when App lacks the attribute, so callers can
                        // get null as well as "".
                        return r.GetAttribute(attributeName);
                    }
                    else
                    {
                        throw new FormatException("WMAppManifest.xml is missing App");
                    }
                }
            }
            catch (Exception)
            {
                // A missing manifest, malformed XML or a missing App element all end here as an
                // empty string.
                return "";
            }
        }
        
        public static bool IsInDarkTheme()
        {
            // Fetch the Visibility property of the PhoneDarkThemeVisibility resource
            Visibility darkThemeVisibility = (Visibility)Application.Current.Resources["PhoneDarkThemeVisibility"];

            // The theme is read from the PhoneDarkThemeVisibility resource, which is Visible only
            // under the dark theme.
            if (darkThemeVisibility == Visibility.Visible)
            {
                // The dark theme is on
                return true;
            }

            // The dark theme is off
            return false;
        }

        /// <summary>
        /// 读取当前网络状态
        /// WIFI优先
        /// </summary>
        /// <returns>网络是否可用</returns>
        public static bool IsNetworkAvailable()
        {
            // True only when a network is available and either WiFi or cellular data is enabled;
            // the data roaming setting matters only abroad, where no network is then available.
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                if (DeviceNetworkInformation.IsWiFiEnabled)
                    return true;
                else if (DeviceNetworkInformation.IsCellularDataEnabled)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// 检查WiFi连接状态
        /// </summary>
        /// <param name="isCellularDataRoamingEnabled">移动运营商网络连接</param>
        /// <returns>WiFi连接状态</returns>
        public static bool IsWiFiEnabled(out bool isCellularDataRoamingEnabled)
        {
            // An out parameter must be set on every path; false stands when there is no network or
            // cellular data is off.
            isCellularDataRoamingEnabled = false;   //默认设置为不可用
            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                // Roaming is reported as enabled only when cellular data itself is also enabled.
                if (DeviceNetworkInformation.IsCellularDataEnabled && DeviceNetworkInformation.IsCellularDataRoamingEnabled)
                    isCellularDataRoamingEnabled = true;
                else if (DeviceNetworkInformation.IsCellularDataEnabled && !DeviceNetworkInformation.IsCellularDataRoamingEnabled)
                    isCellularDataRoamingEnabled = false;

                // The return value reflects WiFi alone, independent of the roaming flag set above.
                if (DeviceNetworkInformation.IsWiFiEnabled)
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns>设备标识的名称</returns>
        public static string GetDeviceID()
        {
            object uniqueId = DeviceExtendedProperties.GetValue("DeviceUniqueId");
            byte[] uniqueIdByteArray = (byte[])uniqueId;
            string uniqueIdString = null;
            // Each byte is appended as decimal text with no separator, e.g. bytes {1, 23, 4} give
            // "1234"; an empty array leaves the result null, since it starts as null.
            foreach (var item in uniqueIdByteArray)
            {
                uniqueIdString = uniqueIdString + item.ToString();
            }
            return uniqueIdString;
        }

        /// <summary>
        /// 获取设备名称
        /// </summary>
        /// <returns>设备名称Nokia Lumia 800 or HTC Mozart</returns>
        public static string GetDeviceName()
        {
            // The property value comes back as object and is turned into text with ToString.
            return DeviceExtendedProperties.GetValue("DeviceName").ToString();
        }

        /// <summary>
        /// 获取移动运营商
        /// </summary>
        /// <returns>移动运营商名称</returns>
        public static string GetMobileOperator()
        {
            return (DeviceNetworkInformation.CellularMobileOperator);
        }

        /// <summary>
        /// 跳转到网络连接的对应设置
        /// </summary>
        /// <param name="type">设置类型</param>
        public static void GoToConnectionSetting(ConnectionSettingsType type)
        {
            ConnectionSettingsTask connectionSettingsTask = new ConnectionSettingsTask();
            connectionSettingsTask.ConnectionSettingsType = type;
            // Show hands control to the system settings page for the given connection type.
            connectionSettingsTask.Show();
        }
    }

}
