using System;

namespace RenneNix
{
    /// <summary>
    /// Avvio su questa macchina: una riga digitata e' un tocco, dopo ogni riga lo schermo come testo
    /// </summary>
    static class Program
    {
        static void Main()
        {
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
