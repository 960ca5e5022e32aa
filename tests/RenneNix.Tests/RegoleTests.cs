/*
 * Checks the rules the jobs rely on and their error paths: how readings fold into the saved
 * maxima, which valve and login inputs are refused, which controllers the search lists, and what
 * happens when a car is out of range, when cars are switched, and on iOS shortly after a
 * disconnect. Each test drives a Sessione by command strings, as in LavoriTests, and reads App's
 * static fields, the session's files and what the Centralina recorded.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Plugin.BLE;
using RenneNix.Model;
using Xamarin.Forms;
using Xunit;

namespace RenneNix.Tests
{
    /// <summary>
    /// Le regole e i percorsi d'errore su cui poggiano i lavori
    /// </summary>
    public class RegoleTests
    {
        [Fact]
        public void Disconnect_folds_the_points_of_each_direction_into_its_maximum()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            // N, NE, E, SE, S, SW, W, NW
            foreach (var (x, y) in new[] { (0, 500), (450, 450), (600, 0), (350, -350), (0, -700), (-250, -250), (-450, 0), (-400, 400) })
            {
                (rossa.AccelerazioneX, rossa.AccelerazioneY) = (x, y);
                Thread.Sleep(400);
            }
            // Logout disconnects, and that is what writes the maxima to Lettura.txt.
            s.Esegui("tap menu.png", "tap Logout");
            s.Attendi("My cars");
            ana_Lettura l = JsonConvert.DeserializeObject<ana_Lettura>(File.ReadAllText(s.Percorso("Lettura.txt")));
            // p1 to p8 follow the order above, taking y for N, S and the diagonals and x for E and
            // W: NE (450, 450) gives 450, SE (350, −350) gives −350, E (600, 0) gives 600 and S
            // (0, −700) keeps its sign as −700.
            Assert.Equal(new short[] { 500, 450, 600, -350, -700, -250, -450, 400 }, new[] { l.p1, l.p2, l.p3, l.p4, l.p5, l.p6, l.p7, l.p8 });
        }

        [Fact]
        public void Valve_values_out_of_range_or_not_numbers_show_the_error_and_write_nothing()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, login: true);
            s.Connetti("Rossa");
            s.Esegui("tap menu.png", "tap Installer");
            // Each triple breaks at least one rule: 101 in field 1, −1 in field 2, 4 and 2001 in
            // field 3, or x, which is not a number; compare the accepted 10, 90 and 500.
            foreach (string[] valori in new[] { new[] { "101", "90", "500" }, new[] { "0", "-1", "500" }, new[] { "0", "100", "4" }, new[] { "0", "100", "2001" }, new[] { "x", "90", "500" } })
            {
                s.Esegui($"type 1 {valori[0]}", $"type 2 {valori[1]}", $"type 3 {valori[2]}");
                Assert.Contains(Resx.AppResources.mes_errore_valvola, s.Esegui("tap Send"));
                s.Esegui("tap close.png");
            }
            // No write under key 10, the valve's, may reach the controller for any of them.
            Assert.DoesNotContain(rossa.Impostati.Keys, k => k.Oggetto == 10);
        }

        [Fact]
        public void Login_refuses_an_empty_field_a_bad_email_and_a_wrong_password()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa });
            s.Connetti("Rossa");
            s.Esegui("tap menu.png", "tap Installer");
            Assert.Contains("Fill in all the fields.", s.Esegui("tap Login"));
            // Field 1 left empty while field 2 has a password is refused too, and the returned
            // text must not show the typed password.
            Assert.Contains("Fill in all the fields.", s.Esegui("tap OK", "type 1", "type 2 secret", "tap Login"));
            Assert.DoesNotContain("secret", s.Esegui("tap OK"));
            // An address like mario.rossi is refused as not valid before any password check.
            Assert.Contains("The e-mail is not valid.", s.Esegui("type 1 mario.rossi", "tap Login"));
            // Un dominio di piu' di tre lettere e' valido
            Assert.Contains("Wrong password.", s.Esegui("tap OK", "type 1 mario.rossi@example.info", "tap Login"));
            // No refused or wrong login may write Login.txt or set App.loginEffettuato.
            Assert.False(File.Exists(s.Percorso("Login.txt")) || App.loginEffettuato);
        }

        [Fact]
        public void Search_leaves_out_saved_cars_and_names_already_listed()
        {
            var a = new Centralina("T_A");
            var b = new Centralina("T_B");
            // a is only in range while b is also saved, so only a may be offered, once, even after
            // a rescan; deviceList must hold just a, and no DeviceDiscovered handler may stay on
            // the adapter.
            using var s = new Sessione(new[] { a, b }, salvate: new[] { b });
            s.Attendi("My cars");
            s.Esegui("tap New car");
            s.Attendi("Scan again");
            s.Esegui("tap Scan again");
            s.Attendi("Scan again");
            string schermo = s.Esegui("");
            Assert.Single(Regex.Matches(schermo, "New car 1"));
            Assert.DoesNotContain("New car 2", schermo);
            Assert.Equal(new[] { a }, App.deviceList);
            Assert.Equal(0, Sessione.Gestori(CrossBluetoothLE.Current.Adapter, "DeviceDiscovered"));
        }

        [Fact]
        public void A_car_not_in_range_shows_the_busy_page()
        {
            var rossa = new Centralina("T_Rossa");
            // Rossa is saved but not in range, so tapping it ends on the busy message and
            // App.connesso stays empty.
            using var s = new Sessione(new Centralina[0], salvate: new[] { rossa });
            s.Attendi("Rossa");
            s.Esegui("tap Rossa");
            s.Attendi(Resx.AppResources.mes_centralina_occupata);
            Assert.Equal("", App.connesso);
        }

        [Fact]
        public void Switching_car_reads_the_info_from_device_information()
        {
            var rossa = new Centralina("T_Rossa");
            var blu = new Centralina("T_Blu");
            using var s = new Sessione(new[] { rossa, blu }, salvate: new[] { rossa, blu });
            s.Connetti("Rossa");
            s.Esegui("tap menu.png", "tap My cars");
            Assert.Contains(Resx.AppResources.mes_domanda_collegati, s.Esegui("tap Blu"));
            // Yes moves the connection from rossa to blu, and Controller info must then show blu's
            // values.
            s.Esegui("tap Yes", "wait 1");
            Assert.Equal(blu.Id.ToString(), App.connesso);
            Assert.False(rossa.Connessa);

            s.Esegui("tap menu.png", "tap Controller info");
            string schermo = s.Attendi(blu.Informazioni[5]);
            Assert.All(blu.Informazioni, valore => Assert.Contains(valore, schermo));
        }

        [Fact]
        public void On_iOS_a_car_disconnected_less_than_30_s_ago_shows_the_countdown()
        {
            var rossa = new Centralina("T_Rossa");
            using var s = new Sessione(new[] { rossa }, salvate: new[] { rossa }, piattaforma: Device.iOS);
            // iOS: the app loads when the radio reports its state, and finds the services at iOS's indexes
            s.Connetti("Rossa");
            s.Esegui("tap M2");
            // Tapping M2 writes 2 under key (8, 1) on iOS as well.
            Assert.Equal(2, rossa.Impostati[(8, 1)]);
            // The check that the connection came through ends 5 s after the tap
            s.Esegui("wait 5.5", "tap menu.png", "tap Logout");
            s.Attendi("My cars");
            string schermo = s.Esegui("tap Rossa");
            // Logout has just disconnected rossa, so the countdown read from the text must still
            // lie between 25 and 30 seconds, and no connection is made.
            int secondi = int.Parse(Regex.Match(schermo, @"try again in (\d+) seconds").Groups[1].Value);
            Assert.InRange(secondi, 25, 30);
            Assert.Equal("", App.connesso);

            // Lasciata con il back del telefono, allo scadere non chiude la pagina che c'e' ora
            s.Esegui("back", "tap menu.png");
            App.dataDisconnessione = DateTime.Now;
            Assert.Contains("New remote", s.Esegui("wait 2"));
        }
    }
}
