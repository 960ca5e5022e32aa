using System;
using System.IO;
using PCLStorage;

namespace RenneNix
{
    /// <summary>
    /// Accesso ai file: il percorso in memoria locale, con la copia fornita con l'app se manca
    /// </summary>
    public class AccessoFile : IAccessoFile
    {
        public string GetLocalFilePath(string filename)
        {
            string percorso = Path.Combine(FileSystem.Current.LocalStorage.Path, filename);
            if (!File.Exists(percorso))
            {
                File.Copy(Path.Combine(AppContext.BaseDirectory, filename), percorso);
            }
            return percorso;
        }
    }

    /// <summary>
    /// Tastiera: un terminale non ha tastiera a schermo, non c'e' niente da nascondere
    /// </summary>
    public class KeyboardHelper : IKeyboardHelper
    {
        public void HideKeyboard()
        {
        }
    }
}
