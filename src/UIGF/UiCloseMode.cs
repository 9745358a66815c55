/*
 * Chooses whether closing a UI hides it or destroys it.
 */
namespace UIGF
{
    public enum UiCloseMode
    {
        Hide,
        Destroy
    }
}
