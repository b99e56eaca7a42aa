using System;
using System.Collections.Generic;
using System.Linq;

namespace BLE.Example
{
    /// <summary>
    /// Lists a few sticks as a scan would report them, strongest signal first, and reports a lost
    /// link through the status event.
    /// </summary>
    internal static class Program
    {
        private static event BleStatusChangedEventHandler StatusChanged;

        private static void Main()
        {
            var sticks = new List<OptiStickProperty>
            {
                new OptiStickProperty { Name = "Stick A", DeviceID = "BluetoothLE#A", Rssi = -71, BTAddress = 0x0000C0FFEE000001, AddressType = 1 },
                new OptiStickProperty { Name = "Stick B", DeviceID = "BluetoothLE#B", Rssi = -48, BTAddress = 0x0000C0FFEE000002, IsPaired = true },
                new OptiStickProperty { DeviceID = "BluetoothLE#C", BTAddress = 0x0000C0FFEE000003 }
            };

            Console.WriteLine("Sticks found, strongest signal first:");
            foreach (OptiStickProperty stick in sticks.OrderByDescending(s => s.Rssi))
            {
                // A stick that was never heard keeps the default Rssi of int.MinValue.
                string rssi = stick.Rssi == int.MinValue ? "not heard" : stick.Rssi + " dBm";
                string name = stick.Name == "" ? "(no name)" : stick.Name;
                Console.WriteLine($"  {name,-10} {FormatAddress(stick.BTAddress)}  {rssi,-10} {(stick.IsPaired ? "paired" : "not paired")}");
            }

            StatusChanged += isLost => Console.WriteLine(isLost ? "Link to the stick lost." : "Link to the stick restored.");
            StatusChanged?.Invoke(true);
            StatusChanged?.Invoke(false);
        }

        /// <summary>
        /// Writes the 48-bit address held in the low bits as six hex bytes, e.g. 00:00:00:00:00:01.
        /// </summary>
        private static string FormatAddress(ulong address)
        {
            return string.Join(":", Enumerable.Range(0, 6).Select(i => ((address >> (8 * (5 - i))) & 0xFF).ToString("X2")));
        }
    }
}
