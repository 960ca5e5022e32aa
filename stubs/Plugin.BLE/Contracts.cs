// Stand-in for Plugin.BLE (not served here): the types the views use. The radio behind them is Radio.cs,
// the device it reaches is Centralina.cs.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    /// <summary>
    /// Current has a setter here so the radio can be replaced, unlike Plugin.BLE, where it is
    /// read-only and the platform supplies it.
    /// </summary>
    public static class CrossBluetoothLE
    {
        /// <summary>The phone's radio: the setting's centraline, unless the host or a test puts another.</summary>
        public static IBluetoothLE Current { get; set; } = Radio.DaImpostazioni();
    }
}

namespace Plugin.BLE.Abstractions
{
    /// <summary>The views only name this namespace.</summary>
    internal static class AbstractionsNamespace { }
}

namespace Plugin.BLE.Abstractions.Extensions
{
    /// <summary>The views only name this namespace.</summary>
    internal static class ExtensionsNamespace { }
}

namespace Plugin.BLE.Abstractions.Contracts
{
    public interface IBluetoothLE
    {
        bool IsOn { get; }
        event EventHandler<BluetoothStateChangedArgs> StateChanged;
        IAdapter Adapter { get; }
    }

    public interface IAdapter
    {
        event EventHandler<DeviceEventArgs> DeviceDiscovered;
        Task StartScanningForDevicesAsync();
        Task StopScanningForDevicesAsync();
        Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid);
        Task DisconnectDeviceAsync(IDevice device);
    }

    public interface IDevice
    {
        Guid Id { get; }
        string Name { get; }
        Task<IList<IService>> GetServicesAsync();
    }

    public interface IService
    {
        Task<ICharacteristic> GetCharacteristicAsync(Guid id);
        Task<IList<ICharacteristic>> GetCharacteristicsAsync();
    }

    public interface ICharacteristic
    {
        byte[] Value { get; }
        event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;
        Task<byte[]> ReadAsync();
        Task<bool> WriteAsync(byte[] data);
        Task StartUpdatesAsync();
        Task StopUpdatesAsync();
    }
}

namespace Plugin.BLE.Abstractions.EventArgs
{
    public class BluetoothStateChangedArgs : System.EventArgs { }

    public class DeviceEventArgs : System.EventArgs
    {
        public IDevice Device { get; set; }
    }

    public class CharacteristicUpdatedEventArgs : System.EventArgs
    {
        public CharacteristicUpdatedEventArgs(ICharacteristic characteristic) => Characteristic = characteristic;
        public ICharacteristic Characteristic { get; }
    }
}

namespace Plugin.BLE.Abstractions.Exceptions
{
    public class DeviceConnectionException : Exception
    {
        /// <summary>
        /// The device id and name are dropped and only the message is kept, unlike Plugin.BLE,
        /// which exposes them as DeviceId and DeviceName.
        /// </summary>
        public DeviceConnectionException(Guid deviceId, string deviceName, string message) : base(message) { }
    }

    public class DeviceDiscoverException : Exception { }

    public class CharacteristicReadException : Exception { }
}
