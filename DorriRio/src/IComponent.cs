/*
 * Entity parts: set up with a parent entity and data, then started.
 */
namespace DorriRio
{
    public interface IComponent
    {
        void Setup(IEntity parent, object data);
        void Started();
    }
}
