namespace DorriRio
{
    /// <summary>
    /// Marks an entity as an actor of the scene; it adds no members to IEntity.
    /// </summary>
    public interface IActor
    {
    }
}
