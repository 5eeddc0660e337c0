// Stand-in for the phone's screen: shows the page on show as text and takes typed lines as touches
// (see README.md):
//   NAME=TEXT   types TEXT into the entry or autocomplete NAME
//   NAME        taps the button NAME
//   NAME#N      taps item N of the list, or of the suggestions of the autocomplete, NAME
//   toque X,Y   touches the camera preview at X,Y
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace Welvano.Host
{
    public class Pantalla
    {
        private readonly Application app;
        private int alertasMostradas;
        private string progreso = "";

        public Pantalla(Application app)
        {
            this.app = app;
            app.DescendantAdded += (s, e) => { if (e.Element is CameraPreview cp) { Camara.Conecta(cp); } };
            PhonePlatform.LoadApplication(app);
        }

        // The pages on show: the current one and, for the menu page, the current page of its detail.
        public IEnumerable<Page> Paginas()
        {
            Page page = Actual(app.MainPage);
            yield return page;
            if (page is MasterDetailPage menu) { yield return Actual(menu.Detail); }
        }

        private static Page Actual(Page page)
        {
            return page is NavigationPage navegacion ? Actual(navegacion.CurrentPage) : page;
        }

        // The views named by x:Name on the pages on show.
        public IEnumerable<KeyValuePair<string, Element>> Nombradas()
        {
            foreach (Page page in Paginas())
            {
                foreach (FieldInfo campo in page.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    if (campo.IsDefined(typeof(GeneratedCodeAttribute)) && campo.GetValue(page) is Element vista)
                    {
                        yield return new KeyValuePair<string, Element>(campo.Name, vista);
                    }
                }
            }
        }

        public Element Busca(string nombre)
        {
            return Nombradas().FirstOrDefault(n => n.Key == nombre).Value;
        }

        public void Ejecuta(string linea)
        {
            PhonePlatform.Layout();
            if (linea.StartsWith("toque "))
            {
                string[] xy = linea.Substring(6).Split(',');
                CameraPreview cp = Paginas().SelectMany(p => p.Descendants()).OfType<CameraPreview>().FirstOrDefault();
                if (cp != null) { cp.Touch(int.Parse(xy[0]), int.Parse(xy[1])); return; }
            }
            else if (linea.Contains("="))
            {
                int igual = linea.IndexOf('=');
                Entry entrada = Dentro<Entry>(Busca(linea.Substring(0, igual)));
                if (Visible(entrada) && entrada.IsEnabled) { entrada.Text = linea.Substring(igual + 1); return; }
            }
            else if (linea.Contains("#"))
            {
                string[] partes = linea.Split('#');
                if (int.TryParse(partes[1], out int n) && n >= 0 && n < Items(partes[0]).Count)
                {
                    ((IListViewController)Dentro<ListView>(Busca(partes[0]))).NotifyRowTapped(n, null);
                    return;
                }
            }
            else if (Busca(linea) is Button boton && Visible(boton) && boton.IsEnabled)
            {
                ((IButtonController)boton).SendClicked();
                return;
            }
            Console.WriteLine("(nothing on show answers \"" + linea + "\")");
        }

        // Runs the main-thread queue until it is empty and no activity indicator runs on the page,
        // printing the texts that a running indicator shows as they change.
        public void Espera()
        {
            DateTime limite = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < limite)
            {
                bool ocupada = Ocupada();
                if (PhonePlatform.RunOne(ocupada ? 100 : 0))
                {
                    PhonePlatform.Layout();
                    string texto = string.Join(" ", Etiquetas());
                    if (Ocupada() && texto != progreso) { Console.WriteLine("... " + texto); }
                    progreso = texto;
                }
                else if (!ocupada) { break; }
            }
            PhonePlatform.Layout();
        }

        private bool Ocupada()
        {
            return Paginas().SelectMany(p => p.Descendants()).OfType<ActivityIndicator>().Any(a => a.IsRunning && Visible(a));
        }

        // Texts of the visible labels that have no name, such as the activity indicator's.
        private IEnumerable<string> Etiquetas()
        {
            var nombradas = new HashSet<Element>(Nombradas().Select(n => n.Value));
            return Paginas().SelectMany(p => p.Descendants()).OfType<Label>()
                .Where(l => !nombradas.Contains(l) && Visible(l) && !string.IsNullOrEmpty(l.Text))
                .Select(l => l.Text.Replace("\r\n", " ").Trim());
        }

        public string Muestra()
        {
            var texto = new StringBuilder();
            foreach (string alerta in PhonePlatform.Alerts.Skip(alertasMostradas))
            {
                texto.AppendLine(alerta);
            }
            alertasMostradas = PhonePlatform.Alerts.Count;
            texto.AppendLine("== " + string.Join(" + ", Paginas().Select(p => p.GetType().Name)));
            foreach (var nombrada in Nombradas())
            {
                string valor = Valor(nombrada.Value);
                if (valor == null || !Visible(nombrada.Value)) { continue; }
                bool habilitada = ((VisualElement)nombrada.Value).IsEnabled;
                texto.AppendLine(nombrada.Key + ": " + valor + (habilitada ? "" : " (disabled)"));
                List<string> items = Items(nombrada.Key);
                for (int i = 0; i < items.Count; i++) { texto.AppendLine("  #" + i + " " + items[i]); }
            }
            foreach (string etiqueta in Etiquetas()) { texto.AppendLine("label: \"" + etiqueta + "\""); }
            return texto.ToString();
        }

        private static string Valor(Element vista)
        {
            switch (vista)
            {
                case AutoCompleteView autocomplete: return "\"" + autocomplete.Text + "\"";
                case Entry entrada: return "\"" + entrada.Text + "\"";
                case Button boton: return "[" + boton.Text + "]";
                case Label etiqueta: return "\"" + etiqueta.Text + "\"";
                case Image imagen: return "image " + (imagen.Source as FileImageSource)?.File;
                case ListView _: return "list";
                default: return null;
            }
        }

        // The items on show of the list, or of the suggestions of the autocomplete, NAME.
        public List<string> Items(string nombre)
        {
            ListView lista = Dentro<ListView>(Busca(nombre));
            if (!Visible(lista)) { return new List<string>(); }
            return lista.TemplatedItems.Select(celda => celda is TextCell texto ? texto.Text : Dentro<Label>(((ViewCell)celda).View).Text).ToList();
        }

        private static T Dentro<T>(Element vista) where T : Element
        {
            return vista as T ?? vista?.Descendants().OfType<T>().FirstOrDefault();
        }

        private static bool Visible(Element vista)
        {
            for (Element e = vista; e != null; e = e.Parent)
            {
                if (e is VisualElement visual && !visual.IsVisible) { return false; }
            }
            return vista != null;
        }
    }
}
