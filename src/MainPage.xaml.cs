/*
 * Runs the login screen: it checks the typed alias and password, validates them through ClsUsuario
 * on a background task, and on success pushes a MasterDetail page and saves the credentials so the
 * next start logs in automatically. It also runs a database update through ClsDbSupport and shows
 * its progress events in a dimmed overlay. UI updates from background work go back through
 * Device.BeginInvokeOnMainThread. fixActivityIndicator builds the overlay and
 * removeActivityIndicator takes it down, and each flow calls the second one when its work ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Xamarin.Forms;
using XFShapeView;

namespace Welvano
{
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Overlay views created by fixActivityIndicator are kept as fields so that
        /// removeActivityIndicator can remove the same instances from myRelativelayout.
        /// </summary>
        private ActivityIndicator activityIndicator;
        private Label activityLabel;
        private RelativeLayout relLayout;

        /// <summary>
        /// Page-level helper for the user-store check, its last message and saving the signed-in
        /// user; the sync button creates its own separate instance.
        /// </summary>
        public ClsDbSupport oSup { get; set; }

        public MainPage()
        {
            InitializeComponent();
            oSup = new ClsDbSupport();

            // Forms.Context is cast to an Android Activity, so this constructor only works on
            // Android; the window is switched to fullscreen.
            var activity = (Android.App.Activity)Forms.Context;
            activity.Window.AddFlags(Android.Views.WindowManagerFlags.Fullscreen);
            // Enter in the alias field moves to the password field, and Enter there submits, so
            // login works from the keyboard alone.
            txtUsr.Completed += (s, e) => txtPwd.Focus();
            txtPwd.Completed += (s, e) => Login_Try();

            var obj = new ClsUsuarioFirmado();

            // A stored signed-in record means an earlier login succeeded; its credentials are
            // filled in and login is tried at once, giving automatic sign-in on startup.
            if (obj.Count() > 0)
            {
                obj = obj.GetFirst();
                txtUsr.Text = obj.Usu_Alias;
                txtPwd.Text = obj.Usu_Contraseña;

                Login_Try();
            }
        }

        private void BtnEntrar_Clicked(object sender, EventArgs e)
        {
            Login_Try();
        }

        private void Login_Try()
        {
            // Checks run in order: a user store must exist (otherwise ClsDbSupport shows its last
            // message), then the alias must be non-blank, then the password; any failure returns
            // before validaAcceso. Example: an alias of "  " stops at the second check.
            if (!oSup.ExistenUsuarios())
            {
                oSup.MsgBoxUltimoMensaje(this);
                return;
            }
            else
            {
                if (string.IsNullOrWhiteSpace(txtUsr.Text))
                {
                    DisplayAlert("Alerta", "Debe indicar su nombre de usuario.", "OK");
                    return;
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(txtPwd.Text))
                    {
                        DisplayAlert("Alerta", "Debe indicar su contraseña.", "OK");
                        return;
                    }
                }
            }
            validaAcceso();
        }

        /// <summary>
        /// Shows the overlay, validates on a thread-pool task so the UI stays responsive, then
        /// returns to the main thread to navigate or report.
        /// </summary>
        private void validaAcceso()
        {

            fixActivityIndicator("Validando Datos.");

            Task.Run(() =>
            {
                bool resp = false;
                string sErrorDesc = "";
                string sUsu_Alias = "";
                string sUsu_Contraseña = "";

                using (var obj = new ClsUsuario())
                {
                    obj.Usu_Alias = txtUsr.Text;
                    obj.Usu_Contraseña = txtPwd.Text;

                    // The outcome, error text and credentials are copied into locals because obj
                    // is disposed when the using block ends, before the main-thread callback runs.
                    resp = obj.validaAcceso();

                    sErrorDesc = obj.ErrorDesc;

                    if (resp)
                    {
                        sUsu_Alias = obj.Usu_Alias;
                        sUsu_Contraseña = obj.Usu_Contraseña;
                    }
                }

                Device.BeginInvokeOnMainThread(() =>
                {

                    if (resp)
                    {
                        MasterDetail nextpage = new MasterDetail();
                        // The navigation bar is hidden on the new page before it is pushed.
                        Xamarin.Forms.NavigationPage.SetHasNavigationBar(nextpage, false);
                        Navigation.PushAsync(nextpage);

                        ClsUsuarioFirmado usuarioFirmado = new ClsUsuarioFirmado();
                        // Credentials are saved under the fixed ID 1, so only one remembered user
                        // exists; the constructor reads it back on the next start.
                        usuarioFirmado.ID_UsuarioFirmado = 1;
                        usuarioFirmado.Usu_Alias = sUsu_Alias;
                        usuarioFirmado.Usu_Contraseña = sUsu_Contraseña;
                        oSup.UsuarioFirmado_Update(usuarioFirmado);

                    }
                    else
                    {
                        //Si ocurre un error y el usuario y pswd estaban guardadas borralas                        
                        ClsUsuarioFirmado usuarioFirmado = new ClsUsuarioFirmado();
                        // Removing the record stops the constructor's automatic login from
                        // retrying these credentials on the next start.
                        usuarioFirmado.Delete();
                        DisplayAlert("Alerta", sErrorDesc, "OK");
                    }

                    // Runs after either branch, so the overlay goes away whether login succeeded
                    // or failed.
                    removeActivityIndicator();
                });
            });
        }

        private void BtnSincronizarBD_Clicked(object sender, EventArgs e)
        {
            fixActivityIndicator("Actualizando Base de Datos");

            // Both buttons stay disabled while the sync runs, so no login or second sync can start
            // until the main-thread callback enables them again.
            btnEntrar.IsEnabled = false;
            btnSincronizarBD.IsEnabled = false;

            Task.Run(() =>
            {
                // This local ClsDbSupport hides the page's oSup field inside the task; the
                // progress events are attached only to this instance.
                using (var oSup = new ClsDbSupport())
                {
                    oSup.OnEdificioProcesado += OSup_OnEdificioProcesado;
                    oSup.OnDeptoProcesado += OSup_OnDeptoProcesado;
                    oSup.OnObteniendoInfo += OSup_OnObteniendoInfo;

                    bool resp = oSup.actualizaBD();

                    Device.BeginInvokeOnMainThread(() =>
                    {
                        btnEntrar.IsEnabled = true;
                        btnSincronizarBD.IsEnabled = true;
                        removeActivityIndicator();

                        if (resp)
                            DisplayAlert("Alerta", oSup.ErrorDesc, "OK");
                        else
                            DisplayAlert("Éxito", oSup.ErrorDesc, "OK");
                    });
                }
            });
        }

        /// <summary>
        /// Each progress handler replaces the whole label text with the header plus the latest
        /// status. It marshals to the main thread because the events come from the sync task.
        /// </summary>
        private void OSup_OnObteniendoInfo(string desc)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                activityLabel.Text = "Actualizando Base de Datos\r\n\r\n";
                activityLabel.Text += string.Format("{0}", desc);
            });
        }

        private void OSup_OnEdificioProcesado(int procesados, int totales)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                activityLabel.Text = "Actualizando Base de Datos\r\n\r\n";
                // The format groups thousands, and the percentage is already a "0.00" string, so
                // the {2:0.00} specifier has no effect. Example: 1234 of 5000 gives "1,234 de
                // 5,000 ( 24.68 % )" in a comma-grouping culture. When totales is 0, the double
                // division gives NaN or infinity instead of throwing.
                activityLabel.Text += string.Format(
                    "Edificios procesados {0:#,###,###,###,##0} de {1:#,###,###,###,##0} ( {2:0.00} % ).",
                        procesados, totales, ((double)procesados / totales * 100).ToString("0.00"));
            });
        }

        private void OSup_OnDeptoProcesado(int procesados, int totales)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                activityLabel.Text = "Actualizando Base de Datos\r\n\r\n";
                // Same text layout as the building counter, applied to the department counts.
                activityLabel.Text += string.Format(
                    "Departamentos procesados {0:#,###,###,###,##0} de {1:#,###,###,###,##0} ( {2:0.00} % ).",
                        procesados, totales, ((double)procesados / totales * 100).ToString("0.00"));
            });
        }


        private void removeActivityIndicator()
        {
            this.myRelativelayout.Children.Remove(activityIndicator);
            this.myRelativelayout.Children.Remove(activityLabel);
            this.myRelativelayout.Children.Remove(relLayout);
        }

        /// <summary>
        /// Builds a translucent backdrop the size of the layout, a white spinner a third of that
        /// size and a message label, each centred by constraints. Sizes are taken from
        /// myRelativelayout at call time. Each call must be paired with removeActivityIndicator
        /// before the next one, because the fields hold only the latest set of views.
        /// </summary>
        private void fixActivityIndicator(string message)
        {
            var rWidthRequest = myRelativelayout.Width;
            var rHeightRequest = myRelativelayout.Height;

            relLayout = new RelativeLayout()
            {
                WidthRequest = rWidthRequest,
                HeightRequest = rHeightRequest,
                IsVisible = true,
                BackgroundColor = Color.FromHex("AA000000"),
            };

            myRelativelayout.Children.Add(relLayout,
                   Constraint.RelativeToParent((parent) =>
                   {
                       // The centring rule is x = parent width / 2 - view width / 2. Example: in a
                       // 900x600 layout the backdrop, equal to the layout, lands at (0, 0).
                       return parent.Width / 2 - (rWidthRequest / 2);
                   }), Constraint.RelativeToParent((parent) =>
                   {
                       return parent.Height / 2 - (rHeightRequest / 2);
                   }));

            // With a 900x600 layout the spinner is 300x200 and is placed at (450-150, 300-100) =
            // (300, 200).
            var vWidthRequest = myRelativelayout.Width / 3;
            var vHeightRequest = myRelativelayout.Height / 3;

            activityIndicator = new ActivityIndicator
            {
                Color = Color.White,
                WidthRequest = vWidthRequest,
                HeightRequest = vHeightRequest,
                IsEnabled = true,
                IsVisible = true,
                IsRunning = true,
            };

            myRelativelayout.Children.Add(activityIndicator,
            Constraint.RelativeToParent((parent) =>
            {
                return parent.Width / 2 - (vWidthRequest / 2);
            }), Constraint.RelativeToParent((parent) =>
            {
                return parent.Height / 2 - (vHeightRequest / 2);
            }));


            // The label spans the full width and half the height, so once centred it covers the
            // middle band, with its text centred horizontally.
            var lWidthRequest = myRelativelayout.Width;
            var lHeightRequest = myRelativelayout.Height / 2;


            activityLabel = new Label()
            {
                Text = message,
                HorizontalTextAlignment = TextAlignment.Center,
                WidthRequest = lWidthRequest,
                HeightRequest = lHeightRequest,
                IsVisible = true,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontFamily = "Arial",
                TextColor = Color.White
            };


            myRelativelayout.Children.Add(activityLabel,
               Constraint.RelativeToParent((parent) =>
               {
                   return parent.Width / 2 - (lWidthRequest / 2);
               }), Constraint.RelativeToParent((parent) =>
               {
                   return parent.Height / 2 - (lHeightRequest / 2);
               }));
        }


        /// <summary>
        /// Hides the navigation bar each time the page appears, including when the user returns to
        /// it.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            Xamarin.Forms.NavigationPage.SetHasNavigationBar(this, false);
        }
    }
}
