using System;
using System.Management;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.Advertisement;
using Windows.Devices.Enumeration;
using Windows.Devices.Radios;
using Windows.Foundation;
using Windows.Storage.Streams;
using System.Runtime.CompilerServices;

namespace BLE
{
    #region Public
    
    /// <summary>
    /// Properties of OptiStick of Bluetooth
    /// </summary>
    public class OptiStickProperty
    {
        /// <summary>
        /// The RSSI value
        /// </summary>
        /// <value>The RSSI value</value>
        public int Rssi = int.MinValue;

        /// <summary>
        /// The Name of a OptiStick
        /// </summary>
        /// <value>Name of a OptiStick</value>
        public string Name = "";

        /// <summary>
        /// The DeviceID of a OptiStick
        /// </summary>
        /// <value>DeviceID of a OptiStick</value>
        public string DeviceID = "";

        /// <summary>
        /// A OptiStick is already Paired or Not
        /// </summary>
        /// <value>Paired or Not</value>
        public bool IsPaired;

        /// <summary>
        /// Address type kept as a raw number. Unlike Rssi and Name it has no set default, so it
        /// reads 0 until assigned.
        /// </summary>
        public ushort AddressType;

        /// <summary>
        /// Bluetooth hardware address: 48 bits held in the low bits of a 64-bit value, 0 until
        /// assigned.
        /// </summary>
        public ulong BTAddress;
    }

    /// <summary>
    /// Delegate of Bluetooth status changed event
    /// </summary>
    /// <param name="isLost">if set to <c>true</c> [is lost].</param>
    public delegate void BleStatusChangedEventHandler (bool isLost);

    #endregion
}
