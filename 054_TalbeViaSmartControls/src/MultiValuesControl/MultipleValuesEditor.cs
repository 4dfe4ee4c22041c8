/*
 * Keeps a list of values in a WinForms flow panel, one text box per value, with an empty box at
 * the end that takes new input. Values arrive as recognized entries with a business object, as
 * plain unrecognized text, from the clipboard, or as typed text containing ';' separators. Each of
 * these paths finishes by making sure an empty trailing input box exists. Boxes are built by
 * CreateNewMultipleValuesTextBoxInstance, which wires their events back into the editor, re-raises
 * them as the editor's own events, and attaches an autosearch engine once entity names are known.
 * A set of selected boxes drives highlighting, copy, cut and delete, and batches of changes run
 * inside PacketUIUpdate so layout is suspended until the batch ends.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.SmartControls.AutoSearch;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;

namespace TalbeVia.SmartControls.MultiValuesControl
{
    /// <summary>
    /// Редактор списка значений: каждое значение стоит в своем боксе (MultipleValuesTextBox),
    /// боксы идут по ходу печатания, последний бокс всегда пустой и принимает ввод.
    /// </summary>
    public class MultipleValuesEditor : FlowLayoutPanel, IMultipleValuesEditorInternal
    {
        /// <summary>
        /// Separator used to split pasted and typed text and to join copied text.
        /// </summary>
        private const char Delimiter = ';';
        /// <summary>
        /// Boxes currently selected; being a set, a box appears at most once, and RemoveBox takes a
        /// box out of it before disposing it.
        /// </summary>
        private readonly HashSet<IMultipleValuesTextBox> _selected = new HashSet<IMultipleValuesTextBox>();
        /// <summary>
        /// Starts empty, so AttachAutoSearch does nothing until Init or UpdateAutoSearch supplies
        /// entity names.
        /// </summary>
        private List<string> _autoSearchEntityNames = new List<string>();
        private IAutoSearchFilter _autoSearchFilter;

        public MultipleValuesEditor()
        {
            WrapContents = true;
            // Creates the first empty box right away, so the editor takes input even before Init.
            ResetBoxes();
        }

        public event EventHandler<MvTextBoxEventArgs> TabPress;
        public event EventHandler<MvTextBoxEventArgs> EnterOnUnresolved;
        public event EventHandler<MvTextBoxAutoSearchSelectionEventArgs> AutoSearchItemSelected;
        public event EventHandler<MvTextBoxEventArgs> Recognized;
        public event EventHandler<MvTextBoxEventArgs> Unrecognized;
        public event EventHandler<MvTextBoxMouseEventArgs> BoxMouseDown;
        public event EventHandler<MvTextBoxEventArgs> BoxCreated;

        public Func<bool> CanLeaveCallback { get; set; }
        public PromptDragDrop DropCallback { get; set; }
        public CleanBoxCheckCheck CleanBoxCheckCallback { get; set; }
        public bool UseAutoSearchAttributes { get; set; }

        public IList<string> AutoSearchEntityNames
        {
            get { return _autoSearchEntityNames; }
        }

        public IEnumerable<IMultipleValuesTextBox> BoxesWithTag
        {
            get { return GetAllBoxes().Where(b => b.TagObject != null); }
        }

        public void Init(List<string> autoSearchEntityNames, IAutoSearchFilter autoSearchFilter)
        {
            // A null list becomes an empty one, which turns autosearch off for boxes created
            // afterwards.
            _autoSearchEntityNames = autoSearchEntityNames ?? new List<string>();
            _autoSearchFilter = autoSearchFilter;
            // Rebuilds the boxes so the fresh box gets an engine built from the new names and
            // filter.
            ResetBoxes();
        }

        public void UpdateAutoSearchFilter(IAutoSearchFilter autoSearchFilter)
        {
            _autoSearchFilter = autoSearchFilter;
            // Passes the current names back in, so every existing box gets a new engine with the
            // new filter.
            UpdateAutoSearch(_autoSearchEntityNames);
        }

        public void UpdateAutoSearch(IList<string> entityNames)
        {
            // Copies the caller's list; if it is empty, AttachAutoSearch returns early and
            // existing boxes keep their previous engine.
            _autoSearchEntityNames = new List<string>(entityNames);
            foreach (var box in GetAllBoxes())
                AttachAutoSearch(box);
        }

        /// <summary>
        /// Удаляет все боксы и оставляет один пустой.
        /// </summary>
        public void ResetBoxes()
        {
            using (PacketUIUpdate())
            {
                foreach (var box in GetAllBoxes().ToList())
                    RemoveBox(box);
                // Removing every box and adding one empty box happens inside one layout packet, so
                // the panel lays out once.
                AddBox();
            }
        }

        #region Boxes

        public IMultipleValuesTextBox GetFirstBox()
        {
            return GetAllBoxes().FirstOrDefault();
        }

        public IMultipleValuesTextBox GetFirstRecognizedBox()
        {
            return GetAllRecognBoxes().FirstOrDefault();
        }

        public IEnumerable<IMultipleValuesTextBox> GetAllBoxes()
        {
            // Returns a snapshot list in Controls order, which is also display order, skipping
            // disposed boxes, so callers can remove boxes while they iterate.
            return Controls.OfType<IMultipleValuesTextBox>().Where(b => !b.Disposed).ToList();
        }

        public IEnumerable<IMultipleValuesTextBox> GetAllRecognBoxes()
        {
            return GetAllBoxes().Where(b => b.Recognized);
        }

        public IEnumerable<IMultipleValuesTextBox> GetAllNotRecognBoxes()
        {
            // Empty boxes are excluded, so the trailing input box is never counted as
            // unrecognized.
            return GetAllBoxes().Where(b => !b.Recognized && !b.IsEmptyBox());
        }

        public IEnumerable<IMultipleValuesTextBox> GetSelectedNotEmptyBoxes()
        {
            // Intersects the selection with the live boxes and leaves out empty ones.
            return GetAllBoxes().Where(b => _selected.Contains(b) && !b.IsEmptyBox());
        }

        public IMultipleValuesTextBox RecognizeNewValue(string value, IBusinessObject businessObject)
        {
            // Reuses the trailing empty box when there is one, otherwise appends a new box.
            var box = GetInputBox();
            box.Recognize(value, businessObject);
            OnRecognized(new MvTextBoxEventArgs(box));
            // Appends a fresh empty box if the box just filled is now the last one and no longer
            // empty.
            EnsureInputBox();
            return box;
        }

        public IEnumerable<IMultipleValuesTextBox> RecognizeNewValueList(IEnumerable<ValueBusinessObject> addingData)
        {
            using (PacketUIUpdate())
                return addingData.Select(d => RecognizeNewValue(d.Name, d.BusinessObject)).ToList();
        }

        /// <summary>
        /// Добавляет нераспознанное значение; тип значения хранится в переменной бокса "type".
        /// </summary>
        public IMultipleValuesTextBox SetNewValue(string value, string type)
        {
            var box = GetInputBox();
            // The text is set without recognition, so no Recognized event is raised for this box.
            box.Text = value;
            box.SetCustomVariable("type", type);
            EnsureInputBox();
            return box;
        }

        public void RecognizeItemListWithoutChangingFocus(Dictionary<IMultipleValuesTextBox, RecognizedObjectData> recognizedBoxes)
        {
            using (PacketUIUpdate())
            {
                foreach (var pair in recognizedBoxes)
                {
                    // Boxes are recognized where they stand and keep their position; the shown
                    // text is AdvancedText when UseAutoSearchAttributes is set, otherwise Name.
                    pair.Key.Recognize(UseAutoSearchAttributes ? pair.Value.AdvancedText : pair.Value.Name,
                                       pair.Value.BusinessObject);
                    OnRecognized(new MvTextBoxEventArgs(pair.Key));
                }
                EnsureInputBox();
            }
        }

        public void RecognizeItemListWithFocusing(Dictionary<IMultipleValuesTextBox, RecognizedObjectData> recognizedBoxes)
        {
            RecognizeItemListWithoutChangingFocus(recognizedBoxes);
            // After recognition, focus moves to the trailing input box.
            GetInputBox().FocusOnElement();
        }

        #endregion

        #region Selection and clipboard

        public void SelectAndFocusOnFirstRecognizedBox()
        {
            var box = GetFirstRecognizedBox();
            if (box != null)
                SelectAndFocusOnBox(box);
        }

        public void SelectAndFocusOnBox(IMultipleValuesTextBox box)
        {
            if (box == null)
                return;
            // Replaces any previous selection with this single box.
            SetSelection(new[] { box });
            box.FocusOnElement();
        }

        public void SelectAll()
        {
            // Empty boxes are left out, so the trailing input box is never selected.
            SetSelection(GetAllBoxes().Where(b => !b.IsEmptyBox()));
        }

        public void SelectNotResognizedBoxes()
        {
            SetSelection(GetAllNotRecognBoxes());
        }

        public bool IsAnyTextToCopy()
        {
            return GetSelectedNotEmptyBoxes().Any();
        }

        public void CopySelectedToClipboard()
        {
            if (IsAnyTextToCopy())
                Clipboard.SetText(string.Join(Delimiter.ToString(), GetSelectedNotEmptyBoxes().Select(b => b.Text)));
        }

        /// <summary>
        /// Каждая часть текста буфера между разделителями становится нераспознанным боксом.
        /// </summary>
        public void PasteFromClipboard()
        {
            if (!Clipboard.ContainsText())
                return;
            using (PacketUIUpdate())
            {
                // For example, clipboard text "a; ;b;" yields "a" and "b": blank parts are
                // skipped, the rest are trimmed and each becomes an unrecognized box with a null
                // type.
                foreach (var value in Clipboard.GetText().Split(Delimiter).Where(v => v.Trim().Length > 0))
                    SetNewValue(value.Trim(), null);
            }
        }

        public void DeleteSelected()
        {
            using (PacketUIUpdate())
            {
                // Empty boxes are not removed; EnsureInputBox then restores an input box if the
                // last box now holds text.
                foreach (var box in GetSelectedNotEmptyBoxes().ToList())
                    RemoveBox(box);
                EnsureInputBox();
            }
        }

        public void CutSelectedToClipboard()
        {
            // Copy must run first, because DeleteSelected removes the boxes whose text is copied.
            CopySelectedToClipboard();
            DeleteSelected();
        }

        public void RefreshAppearance()
        {
            foreach (var box in GetAllBoxes())
                box.RefreshAppearance();
        }

        public void UpdateBoxesHighLight(Color backColor)
        {
            foreach (var box in GetAllBoxes())
            {
                // Skin colors are set before UpdateHighLight, so the highlight is redrawn against
                // the new back color.
                box.SetSkinColors(backColor);
                box.UpdateHighLight();
            }
        }

        #endregion

        #region IMultipleValuesEditorInternal

        public void OnTabPress(MvTextBoxEventArgs e)
        {
            if (TabPress != null) TabPress(this, e);
        }

        public void OnAutoSearchItemSelected(MvTextBoxAutoSearchSelectionEventArgs e)
        {
            if (AutoSearchItemSelected != null) AutoSearchItemSelected(this, e);
        }

        public void OnRecognized(MvTextBoxEventArgs e)
        {
            if (Recognized != null) Recognized(this, e);
        }

        public void OnUnrecognized(MvTextBoxEventArgs e)
        {
            if (Unrecognized != null) Unrecognized(this, e);
        }

        public void OnBoxMouseDown(MvTextBoxMouseEventArgs e)
        {
            if (BoxMouseDown != null) BoxMouseDown(this, e);
        }

        public void OnBoxCreated(MvTextBoxEventArgs e)
        {
            if (BoxCreated != null) BoxCreated(this, e);
        }

        public void OnEnterOnUnresolved(MvTextBoxEventArgs e)
        {
            if (EnterOnUnresolved != null) EnterOnUnresolved(this, e);
        }

        public IDisposable PacketUIUpdate()
        {
            // Layout stays suspended until the returned object is disposed, which is why callers
            // wrap batches in using.
            return new LayoutPacket(this);
        }

        /// <summary>
        /// Возвращает null, если у бокса нет адаптера поиска (как и TaskCardControl.CreateAutoSearch).
        /// </summary>
        public IAutoSearchStruct CreateAutoSearchEngine(IAutoSearchFilter autoSearchFilter, IMultipleValuesTextBox multipleValuesTextBox)
        {
            ISearchableControl searchableControl = multipleValuesTextBox.GetSearchAdapter(new SearchAdapterFactoryInst());
            // With no adapter, null is returned and AttachAutoSearch leaves the box's
            // AutoSearchData as it was.
            if (searchableControl == null)
                return null;
            // Each engine gets its own popup container, shared by the returned struct and the
            // entity search.
            TalbeVia.BusinessObjects.Interfaces.AutoSearch.IPopupContainer container = new PopupContainer();
            return new AutoSearchStruct(container,
                new EntityAutoSearch(_autoSearchEntityNames, searchableControl, container, autoSearchFilter));
        }

        public IMultipleValuesTextBoxInternal CreateNewMultipleValuesTextBoxInstance()
        {
            var box = new MultipleValuesTextBox();
            // The box's events are forwarded to the editor's handlers, with the box passed as the
            // sender in the new args.
            box.MVTextBoxKeyDown += Box_KeyDown;
            // Mouse data is copied field by field into editor args that also carry the box.
            box.MVTextBoxMouseDown += (s, e) => OnBoxMouseDown(new MvTextBoxMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, e.Delta, s));
            box.MVTextBoxEnterOnUnresolved += (s, e) => OnEnterOnUnresolved(new MvTextBoxEventArgs(s));
            box.MVTextBoxUnrecognized += (s, e) => OnUnrecognized(new MvTextBoxEventArgs(s));
            box.MVTextBoxAutoSearchItemSelected += Box_AutoSearchItemSelected;
            box.MVTextBoxInsertDelimitersInText += Box_InsertDelimitersInText;
            box.MVTextBoxEmpted += Box_Empted;
            // Uses the current entity names and filter, so a box created before Init gets no
            // engine.
            AttachAutoSearch(box);
            return box;
        }

        /// <summary>
        /// Бокс под точкой (в координатах старого бокса); если там бокса нет, возвращается старый.
        /// </summary>
        public IMultipleValuesTextBox GetNewBoxByOldBoxLocation(IMultipleValuesTextBox oldBox, Point locationInOldBox)
        {
            // Maps the point from the old box's coordinates to screen and then to this panel's
            // client coordinates, the space in which child Bounds are given.
            Point point = PointToClient(((Control)oldBox).PointToScreen(locationInOldBox));
            return GetAllBoxes().FirstOrDefault(b => ((Control)b).Bounds.Contains(point)) ?? oldBox;
        }

        #endregion

        /// <summary>
        /// Проверка значений (событие Validating) и обновление состояния; false, если проверка не прошла
        /// или CanLeaveCallback запрещает уход.
        /// </summary>
        public bool ForcedValidationAndUpdateState()
        {
            var args = new CancelEventArgs();
            // Raises this panel's Validating event; any handler can set Cancel.
            OnValidating(args);
            // CanLeaveCallback is only asked when validation was not cancelled, and a missing
            // callback allows leaving.
            return !args.Cancel && (CanLeaveCallback == null || CanLeaveCallback());
        }

        #region Privates

        /// <summary>
        /// Без списка сущностей (до Init) искать негде, и автопоиск не создается.
        /// </summary>
        private void AttachAutoSearch(IMultipleValuesTextBox box)
        {
            if (_autoSearchEntityNames.Count == 0)
                return;
            var engine = CreateAutoSearchEngine(_autoSearchFilter, box);
            // A new engine replaces whatever the box held before.
            if (engine != null)
                box.AutoSearchData = engine;
        }

        private IMultipleValuesTextBox AddBox()
        {
            var box = CreateNewMultipleValuesTextBoxInstance();
            // Added at the end of Controls, so the new box becomes the last one in display order.
            Controls.Add((Control)box);
            // BoxCreated fires only after the box is in Controls.
            OnBoxCreated(new MvTextBoxEventArgs(box));
            return box;
        }

        private void RemoveBox(IMultipleValuesTextBox box)
        {
            // Order matters: the box leaves the selection and the panel before it is disposed.
            _selected.Remove(box);
            Controls.Remove((Control)box);
            box.Dispose();
        }

        /// <summary>
        /// Последний пустой бокс для ввода; создается, если его нет.
        /// </summary>
        private IMultipleValuesTextBox GetInputBox()
        {
            // If the last box holds text, a new box is appended and returned instead.
            var last = GetAllBoxes().LastOrDefault();
            return last != null && last.IsEmptyBox() ? last : AddBox();
        }

        private void EnsureInputBox()
        {
            GetInputBox();
        }

        private void SetSelection(IEnumerable<IMultipleValuesTextBox> boxes)
        {
            _selected.Clear();
            // Boxes outside the editor's live list may enter the set, but only live boxes are
            // highlighted below.
            _selected.UnionWith(boxes);
            foreach (var box in GetAllBoxes())
                box.Highlighted = _selected.Contains(box);
        }

        private void Box_KeyDown(IMultipleValuesTextBoxInternal sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Tab)
                return;
            // Tab is always marked handled, even when validation fails, and TabPress fires only
            // when validation passes.
            e.Handled = true;
            if (ForcedValidationAndUpdateState())
                OnTabPress(new MvTextBoxEventArgs(sender));
        }

        private void Box_AutoSearchItemSelected(IMultipleValuesTextBoxInternal sender, AutoSearchSelectionEventArgs e)
        {
            var item = e.SelectedValue;
            // The business object is found in the vocabularies by the item's entity name and id.
            var businessObject = TalbeVia.BusinessObjects.ObjectManager.Instance.Vocabularies[item.EntityName][item.Id];
            sender.Recognize(UseAutoSearchAttributes ? item.AdvancedText : item.DisplayText, businessObject);
            OnAutoSearchItemSelected(new MvTextBoxAutoSearchSelectionEventArgs(item, sender));
            OnRecognized(new MvTextBoxEventArgs(sender));
            // After a pick from autosearch, focus jumps to the trailing input box.
            GetInputBox().FocusOnElement();
        }

        /// <summary>
        /// Текст с разделителями делится на значения: первое остается в боксе, остальные
        /// становятся новыми боксами сразу за ним.
        /// </summary>
        private void Box_InsertDelimitersInText(IMultipleValuesTextBoxInternal sender, InsertDelimiterEventArgs e)
        {
            // For example, "x;;y" splits into "x", "" and "y": the sender keeps "x", the empty
            // part is skipped, and "y" gets a new box right after the sender. The first part stays
            // even when it is empty.
            var values = e.NewValue.Split(Delimiter);
            using (PacketUIUpdate())
            {
                sender.Text = values[0];
                // AddBox appends at the end, so each new box is moved to the next index after the
                // sender to keep the typed order.
                int index = Controls.GetChildIndex((Control)sender);
                IMultipleValuesTextBox lastBox = sender;
                foreach (var value in values.Skip(1).Where(v => v.Length > 0))
                {
                    lastBox = AddBox();
                    lastBox.Text = value;
                    Controls.SetChildIndex((Control)lastBox, ++index);
                }
                // The input box is ensured before focus goes to the last inserted box.
                EnsureInputBox();
                lastBox.FocusOnElement();
            }
        }

        /// <summary>
        /// Опустевший бокс удаляется (если это не последний бокс и CleanBoxCheckCallback не против).
        /// </summary>
        private void Box_Empted(IMultipleValuesTextBoxInternal sender, EventArgs e)
        {
            // The last box is never removed, so an input box always remains.
            if (sender == GetAllBoxes().LastOrDefault())
                return;
            // The callback can veto the removal; without one, the box is removed.
            if (CleanBoxCheckCallback != null && !CleanBoxCheckCallback(sender))
                return;
            RemoveBox(sender);
            GetInputBox().FocusOnElement();
        }

        /// <summary>
        /// Suspends layout of the control on construction and resumes it with an immediate layout
        /// on Dispose; WinForms counts nested suspends, so layout runs only when the outermost
        /// packet ends.
        /// </summary>
        private sealed class LayoutPacket : IDisposable
        {
            private readonly Control _control;

            public LayoutPacket(Control control)
            {
                _control = control;
                _control.SuspendLayout();
            }

            public void Dispose()
            {
                _control.ResumeLayout(true);
            }
        }

        #endregion
    }
}
