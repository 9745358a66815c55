/*
 * Contract for any type exposing a parameterless Clear method.
 */
namespace UGCFramework
{
    public interface IReference
    {
        void Clear();
    }
}
