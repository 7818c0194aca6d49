// Stand-in for AppEngine.Tools' PaginatedList<T>, which no registry serves: only the members that
// EfRepository.GetPagedAsync sets.
namespace AppEngine.Tools.OperationResults;

public class PaginatedList<T>
{
    public List<T> Items { get; set; } = [];
    public int PageIndex { get; set; }
    public int PageSize { get; set; }
    public int TotalCount { get; set; }
    public bool HasNextPage { get; set; }
}
