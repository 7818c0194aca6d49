/*
 * Note entity stored in the Notes table. Title starts empty, so the non-nullable column never
 * receives null.
 */
using BELDEREN.Shared.Entities.Interfaces;

namespace Example;

public class Note : IEntity<int>
{
    public int Id { get; set; }
    public string Title { get; set; } = "";
    public DateTime CreatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public string? UpdatedBy { get; set; }
    public bool IsDeleted { get; set; }
}
