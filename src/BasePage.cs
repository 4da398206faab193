using System;
using System.Configuration;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Web.UI;
using Jalsano.Framework;
using Jalsano.TDS.BusinessLayer;

/// <summary>
/// The base of the application's pages: query-string encryption, alerts, the signed-in user's
/// rights and the data-audit setting.
/// </summary>
public class BasePage : Page
{
    private const string QueryStringKey = "ChallanDetails.QueryString";

    /// <summary>
    /// Encrypts a value for the query string of a link to one of the application's pages.
    /// </summary>
    public static string Encrypt_Query_String_Master(string value)
    {
        return Encrypt(value, QueryStringKey);
    }

    /// <summary>
    /// The plain text of an encrypted query-string value, or null when it is missing or bad.
    /// </summary>
    public static string Decrypt_Query_String_Master(string value)
    {
        try
        {
            byte[] data = Convert.FromBase64String(value.Replace('-', '+').Replace('_', '/') + new string('=', (4 - value.Length % 4) % 4));
            using (Aes aes = CreateAes(QueryStringKey))
            {
                aes.IV = SubArray(data, 0, 16);
                byte[] text = aes.CreateDecryptor().TransformFinalBlock(data, 16, data.Length - 16);
                return Encoding.UTF8.GetString(text);
            }
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Encrypts a value for another screen with the given salt; isUrlEncoded also URL-encodes it.
    /// </summary>
    public static string Encrypt_Query_String_Others(string value, string salt, bool isUrlEncoded)
    {
        string result = Encrypt(value, QueryStringKey + salt);
        return isUrlEncoded ? HttpUtility.UrlEncode(result) : result;
    }

    /// <summary>
    /// Shows the message in an alert box when the current page loads.
    /// </summary>
    public static void ShowAlertMessage(string message)
    {
        Page page = HttpContext.Current.Handler as Page;
        if (page != null)
        {
            ScriptManager.RegisterStartupScript(page, page.GetType(), "Alert" + message.GetHashCode(), "alert('" + message.Replace("'", "\\'") + "');", true);
        }
    }

    /// <summary>
    /// The signed-in user's right to a control of a screen, e.g. ("F26QCha", "Save").
    /// </summary>
    protected bool CheckAccessForControl(string screenKey, string controlKey)
    {
        return Convert.ToInt32(DataHelper.Scalar("SELECT COUNT(*) FROM user_rights WHERE user_id = @p0 AND screen_key = @p1 AND control_key = @p2 AND allowed = 1",
            SessionHelper.Current.AuthenticationService.AuthenticatedUser.UserID, screenKey, controlKey)) > 0;
    }

    /// <summary>
    /// Whether a data-audit marker such as "µCHADELµ" is among the enabled ones of the settings.
    /// </summary>
    protected bool FindString(string marker)
    {
        return (ConfigurationManager.AppSettings["DataAuditMarkers"] ?? string.Empty).Contains(marker);
    }

    private static string Encrypt(string value, string key)
    {
        using (Aes aes = CreateAes(key))
        {
            aes.GenerateIV();
            byte[] text = Encoding.UTF8.GetBytes(value);
            byte[] cipher = aes.CreateEncryptor().TransformFinalBlock(text, 0, text.Length);
            byte[] data = new byte[16 + cipher.Length];
            aes.IV.CopyTo(data, 0);
            cipher.CopyTo(data, 16);
            return Convert.ToBase64String(data).TrimEnd('=').Replace('+', '-').Replace('/', '_');
        }
    }

    private static Aes CreateAes(string key)
    {
        Aes aes = Aes.Create();
        using (SHA256 sha = SHA256.Create())
        {
            aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key));
        }
        return aes;
    }

    private static byte[] SubArray(byte[] data, int start, int length)
    {
        byte[] result = new byte[length];
        Array.Copy(data, start, result, 0, length);
        return result;
    }
}
