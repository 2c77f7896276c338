/*
 * Runs the wiki site as a separate process for the HTTP tests and drives it with a small scripted
 * browser. SiteFixture picks free loopback ports for the site and its database and passes both to
 * the start script as environment variables. It then polls /wiki/ until the site answers 200 OK.
 * Dispose runs the same script with "stop" and waits for both processes. Browser keeps cookies and
 * the last response, and reads hidden fields, field names and postback targets from that last
 * HTML. Post, Upload, FieldName and LinkButton therefore need a page with a form to be loaded
 * first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace WikiTests
{
    /// <summary>The site started through the README's start command on a free port, stopped at the end.</summary>
    public class SiteFixture : IDisposable
    {
        private readonly Process process;
        public readonly int Port;
        /// <summary>
        /// Assigned by the field initialiser before the constructor body runs, so every call to
        /// Start, including the stop call, passes the same database port.
        /// </summary>
        public readonly int DbPort = FreePort();

        /// <summary>The site's PostgreSQL database.</summary>
        public string ConnectionString { get { return "Host=127.0.0.1;Port=" + DbPort + ";Username=postgres;Database=postgres"; } }

        public SiteFixture()
        {
            Port = FreePort();
            process = Start(Port, "");
            // Polls up to 240 times with 500 ms pauses, about two minutes. Connection errors while
            // the site boots are swallowed, and any status other than 200 retries as well.
            for (int i = 0; i < 240; i++)
            {
                try
                {
                    Browser b = new Browser(this);
                    b.Get("/wiki/");
                    if (b.Status == HttpStatusCode.OK)
                        return;
                }
                catch (Exception) { }
                Thread.Sleep(500);
            }
            throw new Exception("The site did not start");
        }

        public string Url(string path) { return "http://127.0.0.1:" + Port + path; }

        private Process Start(int port, string arguments)
        {
            // Runs the start script through /bin/sh with the argument: an empty argument starts
            // the site and "stop" stops it. UseShellExecute must be false for EnvironmentVariables
            // to reach the child process.
            ProcessStartInfo psi = new ProcessStartInfo("/bin/sh", Path.Combine(WikiFixture.Root, "start") + " " + arguments) { UseShellExecute = false };
            psi.EnvironmentVariables["WIKI_PORT"] = port.ToString();
            psi.EnvironmentVariables["WIKI_DB_PORT"] = DbPort.ToString();
            return Process.Start(psi);
        }

        private static int FreePort()
        {
            // Binding to port 0 makes the OS choose a free loopback port, which is read back and
            // released again for the site to bind.
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            // The stop command runs to completion first, and then the original start process gets
            // up to 10 seconds to exit.
            Start(Port, "stop").WaitForExit();
            process.WaitForExit(10000);
        }
    }

    /// <summary>Fetches pages with cookies, follows redirects and posts Web Forms with their hidden fields.</summary>
    public class Browser
    {
        /// <summary>
        /// Each Browser has its own client and cookie jar, and so its own sign-in. Automatic
        /// redirects are off so that Send can follow and record each one.
        /// </summary>
        private readonly HttpClient client;
        private readonly Uri root;
        public Uri Url { get; private set; }
        public string Html { get; private set; }
        public HttpStatusCode Status { get; private set; }
        public List<Uri> Redirects { get; private set; }

        public Browser(SiteFixture site)
        {
            root = new Uri("http://127.0.0.1:" + site.Port + "/");
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { Timeout = TimeSpan.FromSeconds(120) };
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (X11; Linux x86_64) Chrome/120.0 Safari/537.36");
        }

        public static Browser SignedIn(SiteFixture site, string user)
        {
            Browser b = new Browser(site);
            // The login form is loaded first so that its hidden fields are sent with the post. The
            // password equals the user name.
            b.Get("/ui/login.aspx");
            b.Post(new Dictionary<string, string> { { "UserName", user }, { "Password", user }, { "SignIn", "Sign in" } });
            return b;
        }

        /// <summary>
        /// A relative URL resolves against the last requested URL, or against the site root before
        /// any request has been made.
        /// </summary>
        public string Get(string url) { return Send(new HttpRequestMessage(HttpMethod.Get, new Uri(Url ?? root, url))); }

        public string Send(HttpMethod method, string url, Dictionary<string, string> form)
        {
            return Send(new HttpRequestMessage(method, new Uri(Url ?? root, url)) { Content = new FormUrlEncodedContent(form) });
        }

        /// <summary>Posts the page's form (first form, or the one containing the named field) with its hidden fields and the given values.</summary>
        public string Post(Dictionary<string, string> values, string eventTarget = null)
        {
            // Hidden fields are collected first, so that given values of the same name overwrite
            // them. eventTarget fills __EVENTTARGET, which is how LinkButton targets are posted.
            // Each key is expanded by FieldName, so "SaveBtn" becomes the page's full name ending
            // in $SaveBtn.
            Dictionary<string, string> fields = HiddenFields();
            if (eventTarget != null)
                fields["__EVENTTARGET"] = eventTarget;
            foreach (KeyValuePair<string, string> kv in values)
                fields[FieldName(kv.Key)] = kv.Value;
            return Send(new HttpRequestMessage(HttpMethod.Post, FormAction()) { Content = new FormUrlEncodedContent(fields) });
        }

        /// <summary>
        /// Singleline lets a form span lines, and the lazy body stops at the first closing tag, so
        /// only the first form with an action is read. Group 1 is the action and group 2 is the
        /// body.
        /// </summary>
        private Match Form() { return Regex.Match(Html, "<form[^>]*action=\"([^\"]*)\"[^>]*>(.*?)</form>", RegexOptions.Singleline); }

        /// <summary>
        /// The action is HTML-decoded and resolved against the current URL, so both an
        /// entity-encoded query string and a relative action work.
        /// </summary>
        private Uri FormAction() { return new Uri(Url, WebUtility.HtmlDecode(Form().Groups[1].Value)); }

        /// <summary>The hidden fields of the page's form, decoded.</summary>
        private Dictionary<string, string> HiddenFields()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            // Only inputs written with type before name are matched, and for a duplicate name the
            // last value wins.
            foreach (Match m in Regex.Matches(Form().Groups[2].Value, "<input type=\"hidden\" name=\"([^\"]*)\"[^>]*value=\"([^\"]*)\""))
                fields[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            return fields;
        }

        /// <summary>Posts the page's form as multipart data with a file in the named file field.</summary>
        public string Upload(string fileField, string fileName, byte[] content, string button)
        {
            // Hidden fields are copied as in Post. The button is sent with the value "Upload"
            // whatever its label, and the file part carries the given file name.
            MultipartFormDataContent data = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> kv in HiddenFields())
                data.Add(new StringContent(kv.Value), kv.Key);
            data.Add(new StringContent("Upload"), FieldName(button));
            data.Add(new ByteArrayContent(content), FieldName(fileField), fileName);
            return Send(new HttpRequestMessage(HttpMethod.Post, FormAction()) { Content = data });
        }

        /// <summary>The full name of a field whose name ends in the given ID (or the name itself).</summary>
        public string FieldName(string id)
        {
            // Looks for a name ending in a dollar sign followed by the id, which is the Web Forms
            // naming-container separator. For example, "EditName" matches
            // name="ctl00$Main$EditName". Without a match the id is used as it stands.
            Match m = Regex.Match(Html, "name=\"([^\"]*\\$" + Regex.Escape(id) + ")\"");
            return m.Success ? m.Groups[1].Value : id;
        }

        /// <summary>The postback target of the link button with the given text (the n-th such).</summary>
        public string LinkButton(string text, int n = 0)
        {
            // Matches the entity-encoded __doPostBack call whose link text equals the text
            // exactly, and returns its first argument decoded. n chooses among several matches,
            // and an n out of range throws.
            return WebUtility.HtmlDecode(Regex.Matches(Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\"[^>]*>" + Regex.Escape(text) + "<")[n].Groups[1].Value);
        }

        private string Send(HttpRequestMessage request)
        {
            // Redirects is reset on each call, while Url, Status and Html always describe the
            // latest response.
            Redirects = new List<Uri>();
            for (int i = 0; i < 10; i++)
            {
                // Blocking on the async calls keeps every test synchronous.
                HttpResponseMessage response = client.SendAsync(request).Result;
                Url = request.RequestUri;
                Status = response.StatusCode;
                Html = response.Content.ReadAsStringAsync().Result;
                // Any status outside 3xx ends the loop. A redirect becomes a GET to the Location
                // resolved against the current URL, so a POST's form body is not sent again.
                if ((int)Status < 300 || (int)Status >= 400)
                    return Html;
                Uri next = new Uri(Url, response.Headers.Location);
                Redirects.Add(next);
                request = new HttpRequestMessage(HttpMethod.Get, next);
            }
            // After 10 responses the last one is returned, even if it is still a redirect.
            return Html;
        }
    }
}
