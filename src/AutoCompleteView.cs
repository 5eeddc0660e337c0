/*
 * Wraps an Entry above a hidden ListView of suggestions. Each edit raises Before_TextChanged
 * first, so a handler can replace Suggestions for the new text. The list is then rebound and
 * shown, and TextChanged follows. A tap stores the item in SelectedItem, copies its ToString into
 * the entry, and hides the list.
 */
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Welvano
{
    // An entry with a list of suggestions below it. Before_TextChanged lets the owner load
    // Suggestions for the typed text before the list shows them; tapping one selects it.
    public class AutoCompleteView : ContentView
    {
        protected readonly Entry _entText = new Entry();
        protected readonly ListView _lstSuggestions = new ListView { IsVisible = false };
        private object _selectedItem;

        public event EventHandler<TextChangedEventArgs> Before_TextChanged;
        public event EventHandler<TextChangedEventArgs> TextChanged;
        public event EventHandler<SelectedItemChangedEventArgs> SelectedItemChanged;

        public AutoCompleteView()
        {
            _entText.TextChanged += EntText_TextChanged;
            _lstSuggestions.ItemTapped += LstSuggestions_ItemTapped;
            Content = new StackLayout { Children = { _entText, _lstSuggestions } };
        }

        public string Text
        {
            // A null entry text reads as "", so the Length check in EntText_TextChanged cannot
            // fail on a cleared entry.
            get { return _entText.Text ?? ""; }
            set { _entText.Text = value; }
        }

        public string Placeholder
        {
            get { return _entText.Placeholder; }
            set { _entText.Placeholder = value; }
        }

        public IEnumerable Suggestions { get; set; }

        public object SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                // The static Equals accepts nulls on either side, and setting the current item
                // again raises no SelectedItemChanged.
                if (Equals(_selectedItem, value)) { return; }
                _selectedItem = value;
                // The index is -1 because the item is not reported with a list position.
                SelectedItemChanged?.Invoke(this, new SelectedItemChangedEventArgs(value, -1));
            }
        }

        public Color TextColor
        {
            get { return _entText.TextColor; }
            set { _entText.TextColor = value; }
        }

        public Color SuggestionBackgroundColor
        {
            get { return _lstSuggestions.BackgroundColor; }
            set { _lstSuggestions.BackgroundColor = value; }
        }

        // The search button's settings: ricAutoComplete turns the button off, and this view draws none.
        public bool ShowSearchButton { get; set; }
        public Color SearchTextColor { get; set; }
        public Color SearchBackgroundColor { get; set; }
        public Color SearchBorderColor { get; set; }

        private void EntText_TextChanged(object sender, TextChangedEventArgs e)
        {
            Before_TextChanged?.Invoke(this, e);
            _lstSuggestions.ItemsSource = Suggestions;
            // The list shows only with typed text and at least one suggestion. For example, "ab"
            // with an empty Suggestions keeps it hidden. Cast<object>() lets Any() run on the
            // non-generic IEnumerable.
            _lstSuggestions.IsVisible = Text.Length > 0 && Suggestions != null && Suggestions.Cast<object>().Any();
            TextChanged?.Invoke(this, e);
        }

        private void LstSuggestions_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            SelectedItem = e.Item;
            // Writing Text can run EntText_TextChanged again, which may show the list once more.
            Text = e.Item.ToString();
            // Hiding after the text is written keeps the list closed even if that re-entry showed
            // it.
            _lstSuggestions.IsVisible = false;
        }
    }
}
