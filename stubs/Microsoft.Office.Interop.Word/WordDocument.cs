// Stand-in for Word's object model (Microsoft.Office.Interop.Word): an in-memory document with text and bookmarks.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// A document held in memory: its text and named bookmarks over spans of it. Changes to the text are
    /// reported through <see cref="TextChanged"/> (an inspector uses it to write the body back to its item).
    /// </summary>
    public class WordDocument : Document, Bookmarks
    {
        private readonly Dictionary<string, TextRange> _bookmarks = new Dictionary<string, TextRange>(StringComparer.OrdinalIgnoreCase);

        public WordDocument(string text)
        {
            Text = text ?? string.Empty;
        }

        public string Text { get; private set; }

        public event Action<string> TextChanged;

        public Bookmarks Bookmarks => this;

        /// <summary>Adds (or moves) a bookmark over [start, end) of the text.</summary>
        public void AddBookmark(string name, int start, int end) => _bookmarks[name] = new TextRange(this, start, end, name);

        /// <summary>
        /// Takes its bounds by value, not by ref as Word's interop does, and turns any non-int
        /// bound, such as a missing one, into the start or end of the text.
        /// </summary>
        public Range Range(object Start, object End)
        {
            int start = Start is int s ? s : 0;
            int end = End is int e ? e : Text.Length;
            return new TextRange(this, start, end, null);
        }

        int Bookmarks.Count => _bookmarks.Count;

        bool Bookmarks.Exists(string Name) => _bookmarks.ContainsKey(Name);

        Bookmark Bookmarks.Item(object Index)
        {
            if (Index is string name && _bookmarks.TryGetValue(name, out var range))
            {
                return range;
            }

            if (Index is int i && i >= 1 && i <= _bookmarks.Count)
            {
                return _bookmarks.Values.ElementAt(i - 1);
            }

            throw new ArgumentException("The requested member of the collection does not exist.");
        }

        internal void Replace(TextRange range, string newText)
        {
            int start = Math.Max(0, Math.Min(range.Start, Text.Length));
            int end = Math.Max(start, Math.Min(range.End, Text.Length));
            newText ??= string.Empty;
            Text = Text.Substring(0, start) + newText + Text.Substring(end);
            int delta = newText.Length - (end - start);
            foreach (var name in _bookmarks.Keys.ToList())
            {
                var b = _bookmarks[name];
                if (newText.Length == 0 && end > start && b.Start >= start && b.End <= end)
                {
                    _bookmarks.Remove(name);
                    continue;
                }

                if (b.Start >= end)
                {
                    b.Move(b.Start + delta, b.End + delta);
                }
                else if (b.End > start)
                {
                    // A bookmark over the replaced span is kept and stretched over the new text (a
                    // bookmark over 5..10 with 3 characters written there becomes 5..8), whereas
                    // Word deletes a bookmark whose range text is set.
                    b.Move(Math.Min(b.Start, start), Math.Max(start, b.End + delta));
                }
            }

            TextChanged?.Invoke(Text);
        }

        internal class TextRange : Range, Bookmark
        {
            private readonly WordDocument _document;

            public TextRange(WordDocument document, int start, int end, string name)
            {
                _document = document;
                Name = name;
                Move(start, end);
            }

            public string Name { get; }
            public int Start { get; private set; }
            public int End { get; private set; }

            public void Move(int start, int end)
            {
                Start = start;
                End = Math.Max(start, end);
            }

            Range Bookmark.Range => new TextRange(_document, Start, End, null);

            public string Text
            {
                get
                {
                    int start = Math.Min(Start, _document.Text.Length);
                    return _document.Text.Substring(start, Math.Min(End, _document.Text.Length) - start);
                }
                set => _document.Replace(this, value);
            }

            public object Delete()
            {
                _document.Replace(this, string.Empty);
                return 0;
            }
        }
    }
}
