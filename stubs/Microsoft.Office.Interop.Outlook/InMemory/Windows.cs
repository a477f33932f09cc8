// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook): in-memory explorer and inspector windows.
using System;
using Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class ExplorerWindow : Explorer
    {
        private readonly OutlookApp _app;
        private MAPIFolder _currentFolder;
        private Mail _inlineResponse;
        private WordDocument _inlineEditor;

        public ExplorerWindow(OutlookApp app, MAPIFolder folder)
        {
            _app = app;
            _currentFolder = folder;
        }

        public SelectionList SelectedItems { get; } = new SelectionList();

        public event Action SelectionChange;
        public event Action BeforeFolderSwitch;
        public event Action FolderSwitch;
        public event Action ExplorerActivate;
        public event Action ExplorerClose;
        public event Action<object> InlineResponse;

        public Application Application => _app;
        public Selection Selection => SelectedItems;
        public object ActiveInlineResponse => _inlineResponse;
        public object ActiveInlineResponseWordEditor => _inlineResponse == null ? null : _inlineEditor ??= _inlineResponse.CreateWordEditor();

        public MAPIFolder CurrentFolder
        {
            get => _currentFolder;
            set
            {
                // Raised without the new folder or a cancel flag, so handlers cannot stop the
                // switch as they can in Outlook.
                BeforeFolderSwitch?.Invoke();
                _currentFolder = value;
                SelectedItems.List.Clear();
                FolderSwitch?.Invoke();
                SelectionChange?.Invoke();
            }
        }

        /// <summary>Selects the given items and raises SelectionChange.</summary>
        public void Select(params object[] items)
        {
            SelectedItems.List.Clear();
            SelectedItems.List.AddRange(items);
            SelectionChange?.Invoke();
        }

        public void ClearSelection()
        {
            SelectedItems.List.Clear();
            SelectionChange?.Invoke();
        }

        /// <summary>Starts (or, with null, ends) an inline response in the reading pane.</summary>
        public void SetInlineResponse(Mail response)
        {
            _inlineResponse = response;
            _inlineEditor = null;
            if (response != null)
            {
                InlineResponse?.Invoke(response);
            }
        }

        public void Activate()
        {
            _app.FocusedWindow = this;
            ExplorerActivate?.Invoke();
        }

        public void Close()
        {
            _app.ExplorerList.List.Remove(this);
            if (_app.FocusedWindow == this)
            {
                _app.FocusedWindow = null;
            }

            ExplorerClose?.Invoke();
        }
    }

    public class InspectorWindow : Inspector
    {
        private readonly OutlookApp _app;
        private WordDocument _editor;

        public InspectorWindow(OutlookApp app, Mail item)
        {
            _app = app;
            Item = item;
        }

        public Mail Item { get; }
        public bool IsOpen { get; private set; }

        public event Action InspectorActivate;
        public event Action InspectorDeactivate;
        public event Action InspectorClose;

        public Application Application => _app;
        public object CurrentItem => Item;
        public OlEditorType EditorType => OlEditorType.olEditorWord;
        public int Height { get; set; } = 800;
        public object WordEditor => _editor ??= Item.CreateWordEditor();

        public bool IsWordMail() => true;

        internal void Open()
        {
            IsOpen = true;
            _app.InspectorList.Open(this);
            Activate();
        }

        public void Activate()
        {
            if (_app.CurrentInspector != null && _app.CurrentInspector != this)
            {
                _app.CurrentInspector.Deactivate();
            }

            _app.CurrentInspector = this;
            _app.FocusedWindow = this;
            InspectorActivate?.Invoke();
        }

        public void Deactivate()
        {
            if (_app.FocusedWindow == this)
            {
                _app.FocusedWindow = null;
            }

            InspectorDeactivate?.Invoke();
        }

        public void Close(OlInspectorClose SaveMode)
        {
            if (!IsOpen)
            {
                return;
            }

            Item.Close(SaveMode);
        }

        internal void Closed()
        {
            IsOpen = false;
            _app.InspectorList.List.Remove(this);
            if (_app.CurrentInspector == this)
            {
                _app.CurrentInspector = null;
            }

            if (_app.FocusedWindow == this)
            {
                _app.FocusedWindow = null;
            }

            InspectorClose?.Invoke();
        }
    }
}
