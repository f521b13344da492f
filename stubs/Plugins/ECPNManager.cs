// Stand-in for the app's copy of ECPN ("Easy Cross Platform Push Notifications"): registering the device gives it a push token.
using System;
using UnityEngine;

namespace Scripts.MyLibs
{
    public class ECPNManager : MonoBehaviour
    {
        /// <summary>The device's push token; empty until RequestDeviceToken.</summary>
        public string devToken;

        public void RequestDeviceToken()
        {
            devToken = Guid.NewGuid().ToString("N");
        }
    }
}
