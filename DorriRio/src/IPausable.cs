/*
 * Contract for objects that receive Paused and Unpaused notifications.
 */
namespace DorriRio
{
    public interface IPausable
    {
        void Paused();
        void Unpaused();
    }
}
