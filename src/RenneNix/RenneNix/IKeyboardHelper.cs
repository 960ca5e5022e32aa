/*
 * Declares a single parameterless operation, HideKeyboard, that returns nothing.
 */
namespace RenneNix
{
    public interface IKeyboardHelper
    {
        void HideKeyboard();
    }
}
