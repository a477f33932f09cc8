// Stand-in for Word's object model (Microsoft.Office.Interop.Word): only the members the add-in calls on an inspector's Word editor.
namespace Microsoft.Office.Interop.Word
{
    public interface Document
    {
        Bookmarks Bookmarks { get; }
        Range Range(object Start, object End);
    }

    public interface Bookmarks
    {
        int Count { get; }
        bool Exists(string Name);
        Bookmark Item(object Index);
    }

    public interface Bookmark
    {
        string Name { get; }
        Range Range { get; }
    }

    public interface Range
    {
        int Start { get; }
        int End { get; }
        string Text { get; set; }
        object Delete();
    }

    public interface Window { }

    public interface Selection { }
}
