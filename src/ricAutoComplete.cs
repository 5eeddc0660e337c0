/*
 * Wraps AutoCompleteView with fixed colours and fonts and fills its suggestions from a data class
 * chosen by the Type string. Before each text change it searches ClsUsuario, ClsEdificio or
 * ClsDepto with the current text. A box can be linked to another through AutoCompleteReferenciado:
 * the linked box's selection sets ID_Edificio for the Depto search, and this box is cleared when
 * that selection changes. Suggestion_CustomCell draws each suggestion and binds it to the item's
 * Texto.
 */
using System.Linq;
using Xamarin.Forms;
using XFShapeView;

namespace Welvano
{
    public class ricAutoComplete : AutoCompleteView
    {
        private ricAutoComplete _AutoCompleteReferenciado;

        public ricAutoComplete() : base()
        {
            try
            {
                this.PlaceholderColor = Color.FromHex("#9000");
                this.SearchTextColor = Color.FromHex("#000");
                this.TextColor = Color.FromHex("#000");
                this.SearchBorderColor = Color.Yellow;
                this.ShowSearchButton = false;
                this.SearchBackgroundColor = Color.FromHex("#cce6f3ff");
                this.SuggestionBackgroundColor = Color.FromHex("#cce6f3ff");
                this.Before_TextChanged += RicAutoComplete_Before_TextChanged;
                this.TextChanged += RicAutoComplete_TextChanged;

                this.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                _entText.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                // Only iOS and Android get a named font family; other platforms keep the default.
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        _entText.FontFamily = "MarkerFelt-Thin";
                        break;
                    case Device.Android:
                        _entText.FontFamily = "Droid Sans Mono";
                        break;
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// Suggestion row: a grey horizontal row 45 units high holding one black label bound to the
        /// item's Texto property.
        /// </summary>
        public class Suggestion_CustomCell : ViewCell
        {
            public Suggestion_CustomCell()
            {
                var mainView = new StackLayout { HeightRequest = 45 };

                StackLayout nameView = new StackLayout();

                Label nameTxt = new Label() { FontSize = 18 };
                nameTxt.Margin = new Thickness(4, 0, 0, 0);

                nameTxt.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
                switch (Device.RuntimePlatform)
                {
                    case Device.iOS:
                        nameTxt.FontFamily = "MarkerFelt-Thin";
                        break;
                    case Device.Android:
                        nameTxt.FontFamily = "Droid Sans Mono";
                        break;
                    default:
                        break;
                }

                nameTxt.SetBinding(Label.TextProperty, "Texto");
                mainView.BackgroundColor = Color.FromHex("#eee");
                mainView.Orientation = StackOrientation.Horizontal;
                nameView.Orientation = StackOrientation.Horizontal;
                nameTxt.VerticalOptions = LayoutOptions.CenterAndExpand;
                nameTxt.TextColor = Color.FromHex("#000");

                nameView.Children.Add(nameTxt);

                mainView.Children.Add(nameView);

                View = mainView;
            }
        }

        private void RicAutoComplete_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A new DataTemplate is assigned on every text change, so the refreshed list always
            // uses Suggestion_CustomCell.
            this._lstSuggestions.ItemTemplate = new DataTemplate(typeof(ricAutoComplete.Suggestion_CustomCell));
        }

        private void RicAutoComplete_Before_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The non-short-circuit | evaluates both sides. Type "Edificio" needs at least two
            // characters before it searches, and every other Type searches at any length. Example:
            // "Edificio" with "a" loads nothing and with "ab" loads; "Depto" with "" loads.
            if (this.Text.Length >= 2 | this.Type != "Edificio")
            {
                CargaListaAutocomplete();
            }
        }

        private void CargaListaAutocomplete()
        {
            // An unrecognised or null Type matches no case and leaves Suggestions unchanged.
            switch (this.Type)
            {
                case "Usuario":
                    using (var obj = new ClsUsuario())
                    {
                        // Single quotes are doubled before the text goes to the data class, so a'b
                        // becomes a''b.
                        obj.TextoBusqueda = this.Text.Replace("'", "''");
                        this.Suggestions = obj.GetAutocompleteList();
                    }
                    break;
                case "Edificio":
                    using (var obj = new ClsEdificio())
                    {
                        obj.TextoBusqueda = this.Text.Replace("'", "''");
                        this.Suggestions = obj.GetAutocompleteList();
                    }
                    break;
                case "Depto":
                    using (var obj = new ClsDepto())
                    {
                        // When the linked box has a selection, its item's ID (converted by toInt)
                        // goes into ID_Edificio; without one, ID_Edificio is left unset.
                        if (this.AutoCompleteReferenciado != null && this.AutoCompleteReferenciado.SelectedItem != null)
                            obj.ID_Edificio = (this.AutoCompleteReferenciado.SelectedItem as ClsDataClass).ID.toInt();
                        obj.TextoBusqueda = this.Text.Replace("'", "''");
                        var t = obj.GetAutocompleteList();
                        // Depto suggestions are sorted by Mle_Lectura_Actual before they are
                        // shown.
                        t = t.OrderBy(x => x.Mle_Lectura_Actual);
                        this.Suggestions = t;
                    }
                    break;
            }
        }

        /// <summary>
        /// Hides the inherited Focus so that callers focus the inner text entry.
        /// </summary>
        public bool Focus()
        {
            return _entText.Focus();
        }

        /// <summary>
        /// Runs when the linked box's selection changes. If this box has a selection, both the
        /// selection and the text are cleared, so a choice made under the old linked selection does
        /// not remain.
        /// </summary>
        void AutoCompleteReferenciado_SelectedItemChanged(object sender, SelectedItemChangedEventArgs e)
        {
            if (this.SelectedItem != null)
            {
                this.SelectedItem = null;
                this.Text = "";
            }
        }

        public Color PlaceholderColor { get { return _entText.PlaceholderColor; } set { _entText.PlaceholderColor = value; } }
        /// <summary>
        /// Selects the search: "Usuario", "Edificio" or "Depto".
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// Setting this subscribes to the given box's SelectedItemChanged. The value must not be
        /// null, and each assignment adds another subscription.
        /// </summary>
        public ricAutoComplete AutoCompleteReferenciado
        {
            get { return this._AutoCompleteReferenciado; }
            set
            {
                _AutoCompleteReferenciado = value;
                _AutoCompleteReferenciado.SelectedItemChanged += AutoCompleteReferenciado_SelectedItemChanged;
            }
        }
        public double FontSize { get { return _entText.FontSize; } set { _entText.FontSize = value; } }

    }
}
