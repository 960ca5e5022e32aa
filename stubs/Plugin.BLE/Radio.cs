// Stand-in for the phone's Bluetooth LE radio behind Plugin.BLE (not served here). IsOn is the phone's switch,
// set by the host; a scan lasts ScanTimeout ms and finds each centralina in range once; connecting reaches a
// centralina by its Id. The host hands it the phone's platform as it starts (Avvia): on iOS the radio reports its
// state once, shortly after, and the centraline list their services as iOS does. Which centraline are in range is a setting:
//   PLUGIN_BLE_CENTRALINE     names, each with its mounting in tenths of a degree: "T_Uno@35,-25,0;T_Due" (default "T_0001;T_0002")
//   PLUGIN_BLE_ACCELERAZIONE  the car's acceleration in cm/s2, "x,y" (default "0,0")
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public class Radio : IBluetoothLE, IAdapter
    {
        bool isOn = true;

        public Radio(params Centralina[] inPortata) => InPortata = inPortata.ToList();

        public List<Centralina> InPortata { get; }
        public int ScanTimeout { get; set; } = 2000;
        /// <summary>The phone's platform, as Device.RuntimePlatform names it.</summary>
        public string Piattaforma { get; private set; } = "Android";
        public IAdapter Adapter => this;
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;
        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        public bool IsOn
        {
            get => isOn;
            set
            {
                if (isOn == value) return;
                isOn = value;
                StateChanged?.Invoke(this, new BluetoothStateChangedArgs());
            }
        }

        /// <summary>Starts in the phone; on iOS, as CoreBluetooth does, the state is reported once, shortly after.</summary>
        public async void Avvia(string piattaforma)
        {
            Piattaforma = piattaforma;
            if (piattaforma != "iOS") return;
            await Task.Delay(100);
            StateChanged?.Invoke(this, new BluetoothStateChangedArgs());
        }

        public async Task StartScanningForDevicesAsync()
        {
            int passo = ScanTimeout / (InPortata.Count + 1);
            foreach (Centralina centralina in InPortata.ToList())
            {
                await Task.Delay(passo);
                if (IsOn) DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = centralina });
            }
            await Task.Delay(passo);
        }

        public Task StopScanningForDevicesAsync() => Task.CompletedTask;

        public Task<IDevice> ConnectToKnownDeviceAsync(Guid deviceGuid)
        {
            Centralina centralina = InPortata.FirstOrDefault(c => c.Id == deviceGuid);
            if (centralina == null || !IsOn)
            {
                throw new DeviceConnectionException(deviceGuid, null, "Device not in range");
            }
            centralina.Connessa = true;
            centralina.Piattaforma = Piattaforma;
            return Task.FromResult<IDevice>(centralina);
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            ((Centralina)device).Connessa = false;
            return Task.CompletedTask;
        }

        public static Radio DaImpostazioni()
        {
            int[] accelerazione = (Environment.GetEnvironmentVariable("PLUGIN_BLE_ACCELERAZIONE") ?? "0,0").Split(',').Select(int.Parse).ToArray();
            var radio = new Radio();
            foreach (string voce in (Environment.GetEnvironmentVariable("PLUGIN_BLE_CENTRALINE") ?? "T_0001;T_0002").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parti = voce.Split('@');
                int[] montaggio = parti.Length > 1 ? parti[1].Split(',').Select(int.Parse).ToArray() : new int[3];
                radio.InPortata.Add(new Centralina(parti[0], montaggio[0], montaggio[1], montaggio[2])
                {
                    AccelerazioneX = accelerazione[0],
                    AccelerazioneY = accelerazione[1],
                });
            }
            return radio;
        }
    }
}
