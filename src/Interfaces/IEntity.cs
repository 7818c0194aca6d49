namespace BELDEREN.Shared.Entities.Interfaces;

/// <summary>
/// Base entity interface
/// </summary>
/// <typeparam name="TKey">The primary key type</typeparam>
public interface IEntity<TKey> : IAuditable, ISoftDelete
{
    /// <summary>
    /// Unique Id
    /// </summary>
    public TKey Id { get; set; }
}
