// Stand-in for the host's sign-in page (not the real product): forms authentication against the
// users listed in web.config.
using System;
using System.Web.Configuration;
using System.Web.Security;
using System.Web.UI.WebControls;

namespace EPiServer.UI
{
    public class Login : System.Web.UI.Page
    {
        protected TextBox UserName;
        protected TextBox Password;
        protected Label Message;

        protected void SignIn_Click(object sender, EventArgs e)
        {
#pragma warning disable 618
            if (FormsAuthentication.Authenticate(UserName.Text, Password.Text))
#pragma warning restore 618
            {
                FormsAuthentication.SetAuthCookie(UserName.Text, false);
                AuthenticationSection auth = (AuthenticationSection)WebConfigurationManager.GetSection("system.web/authentication");
                Response.Redirect(Request.QueryString["ReturnUrl"] ?? auth.Forms.DefaultUrl);
            }
            else
                Message.Text = "Wrong user name or password.";
        }
    }
}
