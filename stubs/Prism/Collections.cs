// Stand-in for Prism (Prism.Core, Prism.Wpf, Prism.Unity), which no registry serves:
// the collection extension that Prism ships and the project calls on ObservableCollections.
namespace System.Collections.ObjectModel;

public static class CollectionExtensions
{
    public static Collection<T> AddRange<T>(this Collection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items) collection.Add(item);
        return collection;
    }
}
