/*
 * Provides the device identity and sign-in data. GetMacAddress caches its result in AppPrefs, so
 * the same address is reported across runs, and GetLoginRequestBody sends it as the serial
 * together with the stored login, password, subsystem and system information. IsTokenExist treats
 * an empty token and the value "-1" as no token.
 */
using System.Linq;
using System.Net.NetworkInformation;
using UnityEngine;

namespace com.ultimate.pelmerex.tv
{
    public static class AuthUtils
    {
        /// <summary>
        /// This device's MAC as "01:02:03:04:05:06", read once and kept in the prefs. Without a network
        /// interface a random locally administered address is kept instead.
        /// </summary>
        public static string GetMacAddress()
        {
            var mac = AppPrefs.GetMacAddress();
            if (!string.IsNullOrEmpty(mac))
            {
                return mac;
            }
            // Picks the first interface that is up, is not loopback and has a 6-byte physical
            // address; interfaces whose addresses have other lengths are skipped.
            var bytes = NetworkInterface.GetAllNetworkInterfaces()
                .Where(n => n.OperationalStatus == OperationalStatus.Up &&
                            n.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .Select(n => n.GetPhysicalAddress().GetAddressBytes())
                .FirstOrDefault(b => b.Length == 6);
            if (bytes == null)
            {
                bytes = new byte[6];
                new System.Random().NextBytes(bytes);
                // Clears the multicast bit and sets the locally administered bit. For example, a
                // first byte of 0xA5 becomes 0xA4 after & 0xFE, then 0xA6 after | 0x02.
                bytes[0] = (byte) (bytes[0] & 0xFE | 0x02);
            }
            // Each byte becomes two uppercase hex digits, so 10 is written as "0A".
            mac = string.Join(":", bytes.Select(b => b.ToString("X2")));
            AppPrefs.SetMacAddress(mac);
            return mac;
        }

        public static bool IsTokenExist()
        {
            var token = AppPrefs.GetToken();
            // "-1" is treated like an empty token, so storing "-1" counts as being signed out.
            return !string.IsNullOrEmpty(token) && token != "-1";
        }

        public static LoginRequest GetLoginRequestBody()
        {
            return new LoginRequest
            {
                Login = AppPrefs.GetUsername(),
                Pass = AppPrefs.GetPassword(),
                Serial = GetMacAddress(),
                DeviceType = SystemInfo.deviceType.ToString(),
                DeviceModel = SystemInfo.deviceModel,
                DeviceVersion = SystemInfo.operatingSystem,
                ClientVersion = Application.version,
                Subsystem = AppPrefs.GetSubsystem()
            };
        }
    }
}
