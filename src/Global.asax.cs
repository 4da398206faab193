/*
 * Signs each new session in as soon as ASP.NET starts it.
 */
using System;
using System.Web;

public class Global : HttpApplication
{
    protected void Session_Start(object sender, EventArgs e)
    {
        SignInStandIn.SignIn(Session);
    }
}
