/*
 * Defines plain data classes made only of public auto-properties: a vehicle record of strings,
 * eight 16-bit readings, an x/y point, a make/model pair and a user/password pair.
 * Preserve(AllMembers = true) stops the Xamarin linker from stripping members that are reached
 * only by reflection, such as during serialization.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using RenneNix.Model;

namespace RenneNix.Model
{
    [Preserve(AllMembers = true)]
    public class ana_Auto
    {
        public string nome { get; set; }
        public string id { get; set; }
        public string alias { get; set; }
        public string marca { get; set; }
        public string modello { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ana_Lettura
    {
        /// <summary>
        /// Each of p1 to p8 is a signed 16-bit value, so it holds only -32768 to 32767.
        /// </summary>
        public Int16 p1 { get; set; }
        public Int16 p2 { get; set; }
        public Int16 p3 { get; set; }
        public Int16 p4 { get; set; }
        public Int16 p5 { get; set; }
        public Int16 p6 { get; set; }
        public Int16 p7 { get; set; }
        public Int16 p8 { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ana_Punti
    {
        public Int16 x { get; set; }
        public Int16 y { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ana_Veicoli
    {
        public string Modello { get; set; }
        public string Marca { get; set; }
    }

    [Preserve(AllMembers = true)]
    public class ana_Installatore
    {
        public string utente { get; set; }
        public string password { get; set; }
    }
}
