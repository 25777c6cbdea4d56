/*
 * Callback contract for anything that accepts a response message as a string.
 */
namespace Valrinor.SDK.Internal
{
    internal interface INotifiable
    {
        void OnResponse(string message);
    }
}
