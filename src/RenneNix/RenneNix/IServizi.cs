/*
 * Declares a single parameterless method, RecuperaLinguaggio, that returns a string.
 */
namespace RenneNix {
    public interface IServizi {
        string RecuperaLinguaggio();
    }
}
