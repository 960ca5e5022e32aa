using System.Threading;

namespace RenneNix
{
    /// <summary>
    /// Funzioni comuni
    /// </summary>
    public class c_Funzioni
    {
        /// <summary>
        /// Attende i secondi indicati prima di tornare
        /// </summary>
        public void Ritarda_Secondi(int secondi)
        {
            Thread.Sleep(secondi * 1000);
        }
    }
}
