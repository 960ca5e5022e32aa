using System;
using Xamarin.Forms;

namespace RenneNix
{
    /// <summary>
    /// Avvio su questa macchina: una riga digitata e' un tocco, dopo ogni riga lo schermo come testo.
    /// RENNENIX_PIATTAFORMA: il telefono che fa, Android (predefinito) o iOS
    /// </summary>
    static class Program
    {
        static void Main()
        {
            Device.RuntimePlatform = Environment.GetEnvironmentVariable("RENNENIX_PIATTAFORMA") ?? Device.Android;
            Telefono telefono = new Telefono();
            Console.WriteLine(telefono.Esegui(""));
            string riga;
            while (!telefono.Chiusa && (riga = Console.ReadLine()) != null)
            {
                Console.WriteLine("----");
                Console.WriteLine(telefono.Esegui(riga));
            }
        }
    }
}
