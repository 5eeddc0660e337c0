/*
 * Covers signing in: the alert given for each missing or wrong field, the menu page opened on
 * success, the user remembered in the database and signed in again at the next start, and the
 * menu's Lecturas entry.
 */
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace Welvano.Tests
{
    public class SesionTests
    {
        [Fact]
        public void SignIn_GivesItsAlertsThenOpensTheMenuAndRemembersTheUser()
        {
            using (var telefono = new Telefono())
            {
                telefono.Inicia();
                // Alerts come in this order: no users until a sync, then an empty alias, an empty
                // password and a wrong pair, while the login page stays up throughout.
                telefono.Ejecuta("btnEntrar");
                Assert.Equal("Alerta: No existen usuarios. Sincronice la base de datos.", telefono.UltimaAlerta);

                telefono.Ejecuta("btnSincronizarBD", "btnEntrar");
                Assert.Equal("Alerta: Debe indicar su nombre de usuario.", telefono.UltimaAlerta);
                telefono.Ejecuta("txtUsr=ana", "btnEntrar");
                Assert.Equal("Alerta: Debe indicar su contraseña.", telefono.UltimaAlerta);
                telefono.Ejecuta("txtPwd=otra", "btnEntrar");
                Assert.Equal("Alerta: Nombre de usuario o contraseña no válidos.", telefono.UltimaAlerta);
                Assert.IsType<MainPage>(telefono.Pagina);

                telefono.Ejecuta("txtPwd=agua123", "btnEntrar");
                // On success a MasterDetail is the first page and a Lecturas page the last, the
                // signed-in ID is 1, and alias and password are stored as the remembered user.
                Assert.IsType<MasterDetail>(telefono.Pantalla.Paginas().First());
                Assert.IsType<Lecturas>(telefono.Pagina);
                Assert.Equal(1, ClsDbSupport.ID_Usuario_Autenticado);
                ClsUsuarioFirmado firmado = new ClsUsuarioFirmado().GetFirst();
                Assert.Equal("ana", firmado.Usu_Alias);
                Assert.Equal("agua123", firmado.Usu_Contraseña);
            }
        }

        [Fact]
        public void RememberedUser_SignsInByItself_AndIsForgottenWhenNoLongerValid()
        {
            using (var telefono = new Telefono())
            {
                telefono.Entra();
                telefono.Inicia();
                Assert.IsType<Lecturas>(telefono.Pagina);

                using (var db = new ClsDbSupport())
                {
                    // Changing the stored password makes the next start fail with the
                    // invalid-credentials alert and delete the remembered row, so the start after
                    // that shows the login page with an empty alias.
                    db.UsuarioFirmado_Update(new ClsUsuarioFirmado { ID_UsuarioFirmado = 1, Usu_Alias = "ana", Usu_Contraseña = "vieja" });
                }
                telefono.Inicia();
                Assert.Equal("Alerta: Nombre de usuario o contraseña no válidos.", telefono.UltimaAlerta);
                Assert.Equal(0, new ClsUsuarioFirmado().Count());

                telefono.Inicia();
                Assert.IsType<MainPage>(telefono.Pagina);
                Assert.Null(telefono.Texto("txtUsr"));
            }
        }

        [Fact]
        public void Menu_ListsLecturas_AndPickingItShowsANewLecturasPage()
        {
            using (var telefono = new Telefono())
            {
                telefono.Entra();
                Page primera = telefono.Pagina;
                telefono.Ejecuta("lstMenu#0");
                Assert.IsType<Lecturas>(telefono.Pagina);
                // Each pick of the entry builds a new Lecturas page rather than showing the first
                // one again.
                Assert.NotSame(primera, telefono.Pagina);
            }
        }
    }
}
