/*
 * Hosts the web application in its own ASP.NET application domain and drives ChallanDetails.aspx
 * as a browser would. Runner is created there once through Site and passes each request through a
 * Worker. The Worker feeds in the verb, body and cookie and captures the status, headers and
 * output. Runner also resets the database file, clears and grants licence features and answers SQL
 * queries. Browser keeps the session cookie and the query string, reads each HTML reply's inputs
 * and selects into Fields, and posts them back with the clicked button or event target. Tests run
 * one at a time because all of them share the one hosted application, its database file and its
 * licence state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using Jalsano.TDS.BusinessLayer;
using Jalsano.WebLicense;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChallanTests
{
    /// <summary>
    /// Lives in the hosted application's domain: runs requests, resets the database and grants
    /// the licence features a test asks for.
    /// </summary>
    public class Runner : MarshalByRefObject
    {
        /// <summary>
        /// Returning null gives the remoting object an unlimited lease. The test side's proxy to
        /// Runner then stays usable for the whole run, however long it sits idle.
        /// </summary>
        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>
        /// The result is always five strings in this order: status, Location, cookie, body and
        /// content type. Browser.Request reads them by these indexes.
        /// </summary>
        public string[] Process(string verb, string page, string query, string body, string cookie)
        {
            using (StringWriter output = new StringWriter())
            {
                Worker worker = new Worker(page, query, output, verb, body, cookie);
                HttpRuntime.ProcessRequest(worker);
                // If the request has not ended after 120 seconds, this returns whatever output was
                // written so far rather than failing.
                worker.Done.WaitOne(TimeSpan.FromSeconds(120));
                output.Flush();
                return new[] { worker.Status.ToString(), worker.Location, worker.Cookie, output.ToString(), worker.ContentType };
            }
        }

        public void Reset(string sql)
        {
            // Each test starts from a new database file. An empty script becomes "SELECT 1", so
            // Execute always gets a statement.
            File.Delete(DataHelper.DatabaseFile);
            DataHelper.Execute(sql.Length > 0 ? sql : "SELECT 1");
            // Only the years 2012, 2014, 2016 and 2024 are cleared. An access granted for any
            // other year would carry into later tests.
            foreach (Access access in Enum.GetValues(typeof(Access)))
            {
                foreach (int year in new[] { 2012, 2014, 2016, 2024 })
                {
                    Jalsano.ApplicationHelper.Current.License.Features[year].AccessControls[access] = false;
                }
            }
            // This drops any proxy that SetProxy installed, so the next test's requests go
            // straight to their host.
            WebRequest.DefaultWebProxy = null;
        }

        public void Grant(int year, string[] accesses)
        {
            foreach (string access in accesses)
            {
                // Enum.Parse matches names exactly and throws for a name that Access does not
                // have. For example, "Scheduling" works but "scheduling" throws.
                Jalsano.ApplicationHelper.Current.License.Features[year].AccessControls[(Access)Enum.Parse(typeof(Access), access)] = true;
            }
        }

        public string Sql(string sql)
        {
            // A null result reads as an empty string, for example group_concat over no rows.
            return Convert.ToString(DataHelper.Scalar(sql));
        }

        public string Encrypt(string value)
        {
            // The page's own query-string encryption is used, so Form and Quarter arrive in the
            // form the page decodes.
            return BasePage.Encrypt_Query_String_Master(value);
        }

        public void SetProxy(string address)
        {
            // After this, requests from WebRequest that use the default proxy go to this address
            // instead of to their own host.
            WebRequest.DefaultWebProxy = new WebProxy(address);
        }
    }

    internal class Worker : SimpleWorkerRequest
    {
        private readonly string _verb, _cookie;
        private readonly byte[] _body;
        /// <summary>
        /// Process waits on this event, because ProcessRequest can return before the page has
        /// finished writing.
        /// </summary>
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        /// <summary>
        /// Status stays 200 unless the runtime calls SendStatus.
        /// </summary>
        public int Status = 200;
        public string Location = string.Empty, Cookie = string.Empty, ContentType = string.Empty;

        public Worker(string page, string query, TextWriter output, string verb, string body, string cookie) : base(page, query, output)
        {
            _verb = verb;
            _cookie = cookie;
            // A null body becomes zero bytes, which is what a GET sends.
            _body = Encoding.UTF8.GetBytes(body ?? string.Empty);
        }

        public override string GetHttpVerbName() { return _verb; }
        public override byte[] GetPreloadedEntityBody() { return _body; }
        public override int GetPreloadedEntityBodyLength() { return _body.Length; }
        public override int GetTotalEntityBodyLength() { return _body.Length; }
        /// <summary>
        /// The whole body counts as preloaded, so ASP.NET takes it from GetPreloadedEntityBody and
        /// ReadEntityBody has nothing more to supply.
        /// </summary>
        public override bool IsEntireEntityBodyIsPreloaded() { return true; }
        public override int ReadEntityBody(byte[] buffer, int size) { return 0; }

        public override string GetKnownRequestHeader(int index)
        {
            switch (index)
            {
                // Only a POST declares a form-encoded body, which lets ASP.NET fill Request.Form
                // from it.
                case HeaderContentType: return _verb == "POST" ? "application/x-www-form-urlencoded" : null;
                case HeaderContentLength: return _body.Length.ToString();
                // Sending the stored cookie back is what keeps the same session across requests.
                case HeaderCookie: return _cookie;
                default: return base.GetKnownRequestHeader(index);
            }
        }

        public override void SendStatus(int statusCode, string statusDescription) { Status = statusCode; }

        public override void SendKnownResponseHeader(int index, string value)
        {
            if (index == HeaderLocation) Location = value;
            // Only the name=value part before the first ';' is kept. For example,
            // "ASP.NET_SessionId=abc; path=/; HttpOnly" gives "ASP.NET_SessionId=abc". A later
            // cookie replaces an earlier one.
            if (index == HeaderSetCookie) Cookie = value.Split(';')[0];
            if (index == HeaderContentType) ContentType = value;
        }

        public override void SendUnknownResponseHeader(string name, string value)
        {
            // A Set-Cookie that arrives as an unknown header is stored the same way.
            if (name.Equals("Set-Cookie", StringComparison.OrdinalIgnoreCase)) Cookie = value.Split(';')[0];
        }

        public override void EndOfRequest()
        {
            // The runtime is allowed to finish the request first, and only then is the waiting
            // Process released to read the output.
            base.EndOfRequest();
            Done.Set();
        }
    }

    /// <summary>
    /// The hosted site, made once for the test run.
    /// </summary>
    public static class Site
    {
        /// <summary>
        /// The site root is the src folder four directories above the test binaries' directory.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "src"));
        /// <summary>
        /// The Lazy creates the application host once, on first use, and every Browser shares it.
        /// </summary>
        private static readonly Lazy<Runner> _runner = new Lazy<Runner>(() => (Runner)ApplicationHost.CreateApplicationHost(typeof(Runner), "/", Root));

        public static Runner Runner
        {
            get { return _runner.Value; }
        }
    }

    /// <summary>
    /// A browser on the page: keeps the session cookie and the last page, and posts its form back
    /// as a browser does (hidden fields, values, the clicked button).
    /// </summary>
    public class Browser
    {
        /// <summary>
        /// The cookie stays empty until a reply sets one, and a reply with no cookie leaves the old
        /// one in place.
        /// </summary>
        private string _cookie = string.Empty;
        /// <summary>
        /// Every post goes to the query of the last Open or Get.
        /// </summary>
        private string _query = string.Empty;
        public string Html = string.Empty, Location = string.Empty, ContentType = string.Empty;
        public int Status;
        /// <summary>
        /// Fields holds the current form values. They are refilled from each HTML reply and changed
        /// by Set for the next post.
        /// </summary>
        public readonly Dictionary<string, string> Fields = new Dictionary<string, string>();

        /// <summary>
        /// A fresh database (schema plus the given rows) and only the given licence features.
        /// </summary>
        public Browser(string sql, params string[] grants)
        {
            // The database and licence are reset first, then features are granted for 2024 only.
            // Other years need Grant.
            Site.Runner.Reset(sql);
            Site.Runner.Grant(2024, grants);
        }

        public Browser Grant(int year, params string[] grants)
        {
            Site.Runner.Grant(year, grants);
            return this;
        }

        public Browser Open(string form = "Form26", string quarter = "Quarter1")
        {
            // Each value is encrypted the way the page expects and then URL-escaped. Without
            // arguments, the page opens on Form26 and Quarter1.
            _query = "Form=" + Uri.EscapeDataString(Site.Runner.Encrypt(form)) + "&Quarter=" + Uri.EscapeDataString(Site.Runner.Encrypt(quarter));
            return Request("GET", _query, null);
        }

        public Browser Get(string query)
        {
            // The new query is also stored, so later posts go to it.
            return Request("GET", _query = query, null);
        }

        /// <summary>
        /// Clicks a button (or raises a postback on target with argument) after setting fields;
        /// a field is named by the end of its name.
        /// </summary>
        public Browser Click(string button, params string[] fieldValues)
        {
            // Set runs first, so short field names are resolved against the last page's HTML. The
            // copy keeps the button's entry out of Fields for later posts.
            Set(fieldValues);
            Dictionary<string, string> post = new Dictionary<string, string>(Fields);
            if (button != null)
            {
                string name = Name(button, Html);
                // A submit input is posted under its own name (any value counts as a click). Any
                // other control is posted as __EVENTTARGET, as a link's __doPostBack would do.
                // With a null button, only the fields are sent.
                if (Regex.IsMatch(Html, "type=\"submit\" name=\"" + Regex.Escape(name) + "\""))
                {
                    post[name] = "x";
                }
                else
                {
                    post["__EVENTTARGET"] = name;
                }
            }
            return Post(post);
        }

        public Browser PostBack(string argument, params string[] fieldValues)
        {
            Set(fieldValues);
            Dictionary<string, string> post = new Dictionary<string, string>(Fields);
            // The page sees a postback with an empty target that carries only the argument, as a
            // script calling __doPostBack with an empty target would send.
            post["__EVENTTARGET"] = string.Empty;
            post["__EVENTARGUMENT"] = argument;
            return Post(post);
        }

        public void Set(params string[] fieldValues)
        {
            // Values come in name, value pairs, and an odd count throws on the last name. A null
            // value removes the field, for example to untick a checkbox.
            for (int i = 0; i < fieldValues.Length; i += 2)
            {
                string name = Name(fieldValues[i], Html);
                if (fieldValues[i + 1] == null) Fields.Remove(name); else Fields[name] = fieldValues[i + 1];
            }
        }

        private Browser Post(Dictionary<string, string> post)
        {
            // The body is URL-encoded key=value pairs joined by '&', in the dictionary's order.
            return Request("POST", _query, string.Join("&", post.Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value))));
        }

        private Browser Request(string verb, string query, string body)
        {
            string[] result = Site.Runner.Process(verb, "ChallanDetails.aspx", query, body, _cookie);
            Status = int.Parse(result[0]);
            Location = result[1];
            // A reply without a cookie keeps the session cookie already held.
            if (result[2].Length > 0) _cookie = result[2];
            ContentType = result[4];
            Html = result[3];
            // Only a 200 HTML reply refreshes Fields. After a redirect or other content, Html
            // changes but Fields keep the previous form.
            if (Status == 200 && ContentType.StartsWith("text/html"))
            {
                ReadForm();
            }
            return this;
        }

        private void ReadForm()
        {
            Fields.Clear();
            foreach (Match input in Regex.Matches(Html, "<input [^>]*>"))
            {
                string tag = input.Value, name = Attr(tag, "name"), type = Attr(tag, "type") ?? "text";
                // Inputs a browser does not post are skipped: unnamed, disabled, button-type, and
                // checkboxes or radios that are not checked.
                if (name == null || tag.Contains("disabled=\"disabled\"") || type == "submit" || type == "button" || type == "image") continue;
                if ((type == "checkbox" || type == "radio") && !tag.Contains("checked=\"checked\"")) continue;
                // A checked box with no value posts "on", as a browser does.
                Fields[name] = WebUtility.HtmlDecode(Attr(tag, "value") ?? (type == "checkbox" ? "on" : string.Empty));
            }
            foreach (Match select in Regex.Matches(Html, "<select [^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                string tag = Regex.Match(select.Value, "<select [^>]*>").Value;
                if (tag.Contains("disabled=\"disabled\"")) continue;
                // The selected option's value is posted, or else the first option's. This pattern
                // only matches when selected="selected" is the option's first attribute.
                Match option = Regex.Match(select.Groups[1].Value, "<option selected=\"selected\" value=\"([^\"]*)\"");
                if (!option.Success) option = Regex.Match(select.Groups[1].Value, "<option [^>]*value=\"([^\"]*)\"");
                if (option.Success) Fields[Attr(tag, "name")] = WebUtility.HtmlDecode(option.Groups[1].Value);
            }
        }

        private static string Attr(string tag, string name)
        {
            // The attribute needs a space before it and double quotes around its value. Null means
            // it is absent, and callers treat that as their default.
            Match match = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return match.Success ? match.Groups[1].Value : null;
        }

        /// <summary>
        /// The full name of the form field whose name ends with the given one.
        /// </summary>
        private static string Name(string field, string html)
        {
            // Returns the first name or __doPostBack target that ends in '$' followed by exactly
            // the given field. When none matches, the field is returned unchanged, so a full name
            // can also be passed.
            Match match = Regex.Match(html, "(?:name=\"|__doPostBack\\(&#39;)([^\"&]*[$]" + Regex.Escape(field) + ")(?:\"|&#39;)");
            return match.Success ? match.Groups[1].Value : field;
        }

        /// <summary>
        /// The text of a label (span) or the value of an input, by the end of its id.
        /// </summary>
        public string Text(string id)
        {
            // A span is tried before an input, and null means neither was found. The id must be
            // preceded by '_', as in ASP.NET client ids.
            Match span = Regex.Match(Html, "<span id=\"[^\"]*_" + Regex.Escape(id) + "\"[^>]*>(.*?)</span>", RegexOptions.Singleline);
            if (span.Success) return WebUtility.HtmlDecode(span.Groups[1].Value);
            Match input = Regex.Match(Html, "<input [^>]*id=\"[^\"]*_" + Regex.Escape(id) + "\"[^>]*>");
            return input.Success ? WebUtility.HtmlDecode(Attr(input.Value, "value") ?? string.Empty) : null;
        }

        /// <summary>
        /// The texts of a list's options, or the selected one.
        /// </summary>
        public string[] Options(string id)
        {
            // When no matching select exists, the group is empty and the result is an empty array.
            // Options whose text contains '<' are not matched.
            return Regex.Matches(SelectOptions(id), "<option[^>]*>([^<]*)</option>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
        }

        public string Selected(string id)
        {
            // Gives null when no option is marked selected. This differs from the form reader,
            // which falls back to the first option.
            Match option = Regex.Match(SelectOptions(id), "<option selected=\"selected\"[^>]*>([^<]*)</option>");
            return option.Success ? WebUtility.HtmlDecode(option.Groups[1].Value) : null;
        }

        private string SelectOptions(string id)
        {
            return Regex.Match(Html, "<select [^>]*id=\"[^\"]*_" + Regex.Escape(id) + "\"[^>]*>(.*?)</select>", RegexOptions.Singleline).Groups[1].Value;
        }

        public bool IsEnabled(string id)
        {
            Match tag = Regex.Match(Html, "<(input|select|a) [^>]*id=\"[^\"]*_" + Regex.Escape(id) + "\"[^>]*>");
            // A control counts as disabled by either the disabled attribute or the aspNetDisabled
            // class, and a control that is not found reads as not enabled.
            return tag.Success && !tag.Value.Contains("disabled=\"disabled\"") && !tag.Value.Contains("class=\"aspNetDisabled");
        }

        public bool Has(string id)
        {
            // True for any element whose id ends in '_' plus the given id.
            return Regex.IsMatch(Html, "id=\"[^\"]*_" + Regex.Escape(id) + "\"");
        }

        public bool Alerted(string message)
        {
            // Quotes in the message are escaped with a backslash, and the whole alert call must
            // match exactly, including the closing ");".
            return Html.Contains("alert('" + message.Replace("'", "\\'") + "');");
        }

        /// <summary>
        /// The rows of the challan list, each as its cells' text.
        /// </summary>
        public List<string[]> Rows(string repeater = "rptrChallan")
        {
            // A row is a <tr> that opens directly with <td>, up to its first </tr>. A row is kept
            // when its markup names the repeater and has no header cells. Each cell's tags are
            // stripped, and the text is decoded and trimmed.
            return Regex.Matches(Html, "<tr>\\s*<td(?:(?!</tr>).)*</tr>", RegexOptions.Singleline).Cast<Match>()
                .Where(row => row.Value.Contains(repeater) && !row.Value.Contains("<th"))
                .Select(row => Regex.Matches(row.Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline).Cast<Match>()
                    .Select(cell => WebUtility.HtmlDecode(Regex.Replace(cell.Groups[1].Value, "<[^>]*>", string.Empty)).Trim()).ToArray()).ToList();
        }

        public static string Sql(string sql)
        {
            // This runs against the database that the most recent Browser reset.
            return Site.Runner.Sql(sql);
        }
    }
}
