// Stand-in for a RenneNix centralina, the device the radio reaches (a device can't be had here). Its services come
// in Android's order: Generic Access, Generic Attribute, Device Information (six values), the RenneNix service
// with 45adc301 (write) and 45adc302 (notify); on iOS, which does not list the first two, from Device Information.
// It takes the frames [command, object, maskl, maskh, lo, hi, 0, 0] (once disconnected it refuses them, the reads
// and the start of the updates): command 1 sets, 3 saves what is set of that object; object 8 the mode, 9 the axes
// (mask 1 x, 2 y, 4 z; tenths of a degree), 10 the valve, 6 the radio-remote line (pressed while not 0). While
// updates are on it notifies about every 100 ms [0, mode, y lo, y hi, x lo, x hi, 0, 0]: the car's acceleration
// plus gravity in cm/s2, seen through the difference between the mounting and the axes written.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions.Exceptions;

namespace Plugin.BLE
{
    public class Centralina : IDevice
    {
        DateTime premuto;

        public Centralina(string nome, int montaggioX = 0, int montaggioY = 0, int montaggioZ = 0)
        {
            Name = nome;
            Id = new Guid(MD5.HashData(Encoding.UTF8.GetBytes(nome)));
            (MontaggioX, MontaggioY, MontaggioZ) = (montaggioX, montaggioY, montaggioZ);
        }

        /// <summary>Fixed by the name, so that a saved car is found again.</summary>
        public Guid Id { get; }
        public string Name { get; }
        public int MontaggioX, MontaggioY, MontaggioZ, AccelerazioneX, AccelerazioneY;
        public bool Connessa { get; internal set; }
        internal string Piattaforma;
        public Dictionary<(int Oggetto, int Maschera), short> Impostati { get; } = new Dictionary<(int, int), short>();
        public Dictionary<(int Oggetto, int Maschera), short> Salvati { get; } = new Dictionary<(int, int), short>();
        /// <summary>How long each press of the radio-remote line lasted.</summary>
        public List<TimeSpan> Pressioni { get; } = new List<TimeSpan>();
        public string[] Informazioni => new[] { Id.ToString("N").Substring(0, 8).ToUpper(), "HW 1.2", "FW 2.4", "SW 3.1", "RenneNix", "RNX-100" };

        public Task<IList<IService>> GetServicesAsync()
        {
            return Task.FromResult<IList<IService>>(new List<IService>
            {
                new Servizio(new Caratteristica(Uuid(0x2A00), Encoding.UTF8.GetBytes(Name)), new Caratteristica(Uuid(0x2A01), new byte[2])),
                new Servizio(new Caratteristica(Uuid(0x2A05), new byte[4])),
                new Servizio(new[] { 0x2A25, 0x2A27, 0x2A26, 0x2A28, 0x2A29, 0x2A24 }
                    .Select((uuid, i) => new Caratteristica(Uuid(uuid), Encoding.UTF8.GetBytes(Informazioni[i])) { Centralina = this }).ToArray()),
                new Servizio(new Caratteristica(Guid.Parse("45adc301-58aa-1093-7821-cd3265213409"), new byte[8]) { Scrittura = Ricevi, Centralina = this },
                    new Caratteristica(Guid.Parse("45adc302-58aa-1093-7821-cd3265213409"), new byte[8]) { Notifica = Lettura, Centralina = this }),
            }.Skip(Piattaforma == "iOS" ? 2 : 0).ToList());
        }

        static Guid Uuid(int breve) => Guid.Parse($"0000{breve:x4}-0000-1000-8000-00805f9b34fb");

        void Ricevi(byte[] b)
        {
            int oggetto = b[1], maschera = b[2] | b[3] << 8;
            short valore = (short)(b[4] | b[5] << 8);
            if (b[0] == 1)
            {
                if (oggetto == 6 && valore != 0)
                {
                    premuto = DateTime.Now;
                }
                else if (oggetto == 6 && premuto != default)
                {
                    Pressioni.Add(DateTime.Now - premuto);
                    premuto = default;
                }
                Impostati[(oggetto, maschera)] = valore;
            }
            if (b[0] == 3)
            {
                foreach (var voce in Impostati.Where(v => v.Key.Oggetto == oggetto))
                {
                    Salvati[voce.Key] = voce.Value;
                }
            }
        }

        byte[] Lettura()
        {
            double Differenza(int montaggio, int maschera) => (montaggio - Impostati.GetValueOrDefault((9, maschera))) * Math.PI / 1800;
            double dx = Differenza(MontaggioX, 1), dy = Differenza(MontaggioY, 2), dz = Differenza(MontaggioZ, 4);
            short x = (short)Math.Round(AccelerazioneX * Math.Cos(dz) - AccelerazioneY * Math.Sin(dz) + 981 * Math.Sin(dx));
            short y = (short)Math.Round(AccelerazioneX * Math.Sin(dz) + AccelerazioneY * Math.Cos(dz) + 981 * Math.Sin(dy));
            return new byte[] { 0, (byte)Impostati.GetValueOrDefault((8, 1)), (byte)y, (byte)(y >> 8), (byte)x, (byte)(x >> 8), 0, 0 };
        }
    }

    class Servizio : IService
    {
        readonly IList<ICharacteristic> caratteristiche;

        public Servizio(params Caratteristica[] caratteristiche) => this.caratteristiche = caratteristiche;

        public Task<ICharacteristic> GetCharacteristicAsync(Guid id) => Task.FromResult(caratteristiche.FirstOrDefault(c => ((Caratteristica)c).Id == id));

        public Task<IList<ICharacteristic>> GetCharacteristicsAsync() => Task.FromResult(caratteristiche);
    }

    class Caratteristica : ICharacteristic
    {
        int giro;

        public Caratteristica(Guid id, byte[] valore) => (Id, Value) = (id, valore);

        public Guid Id { get; }
        public byte[] Value { get; private set; }
        public Action<byte[]> Scrittura;
        public Func<byte[]> Notifica;
        public Centralina Centralina;
        public event EventHandler<CharacteristicUpdatedEventArgs> ValueUpdated;

        /// <summary>Reading, writing and starting the updates fail once the centralina is disconnected.</summary>
        void Connessa()
        {
            if (!Centralina.Connessa)
            {
                throw new DeviceConnectionException(Centralina.Id, Centralina.Name, "Device not connected");
            }
        }

        public Task<byte[]> ReadAsync()
        {
            Connessa();
            return Task.FromResult(Value);
        }

        /// <summary>
        /// Once connected this always reports true, whereas Plugin.BLE's WriteAsync reports whether
        /// the platform accepted the write.
        /// </summary>
        public Task<bool> WriteAsync(byte[] data)
        {
            Connessa();
            Scrittura(data);
            return Task.FromResult(true);
        }

        /// <summary>Notifies on the caller's thread until the updates stop or the centralina disconnects.</summary>
        public Task StartUpdatesAsync()
        {
            Connessa();
            Notifiche(++giro);
            return Task.CompletedTask;
        }

        public Task StopUpdatesAsync()
        {
            giro++;
            return Task.CompletedTask;
        }

        /// <summary>Half a period first: the centralina's clock is not the phone's, so the notifications don't keep in step
        /// with the app's own delays (a 1 s wait would end with the tenth notification).</summary>
        async void Notifiche(int mio)
        {
            for (int attesa = 50; ; attesa = 100)
            {
                await Task.Delay(attesa);
                if (giro != mio || !Centralina.Connessa) return;
                Value = Notifica();
                ValueUpdated?.Invoke(this, new CharacteristicUpdatedEventArgs(this));
            }
        }
    }
}
