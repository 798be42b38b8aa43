using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml.Linq;
using Com._welnoza.ClientSetup;
using Xunit;

public class SetupTests
{
    /// <summary>
    /// xUnit builds a new class instance for each test, so each test gets its own directory; the
    /// "N" format gives a GUID of 32 hex digits with no hyphens.
    /// </summary>
    readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "setup-test-" + Guid.NewGuid().ToString("N"))).FullName;
    readonly List<string> messages = new List<string>();

    BackgroundWorker Worker()
    {
        var worker = new BackgroundWorker { WorkerReportsProgress = true };
        // Each report's UserState is cast to string, so every progress report has to carry a
        // string message.
        worker.ProgressChanged += (s, e) => messages.Add((string)e.UserState);
        return worker;
    }

    string Make(string relativePath, string text)
    {
        var path = Path.Combine(dir, relativePath);
        // Creating the parent first lets callers pass nested relative paths such as
        // "pkg/Views/Home/Index.cshtml" into folders that don't exist yet.
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void Step1_creates_the_site_and_refuses_a_duplicate_binding()
    {
        // Environment variables are process-wide, so this setting stays in force for the rest of
        // the test process.
        Environment.SetEnvironmentVariable("IIS_METABASE", Path.Combine(dir, "metabase.xml"));
        var www = Directory.CreateDirectory(Path.Combine(dir, "www")).FullName;
        new Steps().Step1(Worker(), "127.0.0.1", "8080", www, "shop.local", Path.Combine(dir, "files"));
        // The second call uses the same IP, port and host header, so it has to be refused rather
        // than add a second site.
        new Steps().Step1(Worker(), "127.0.0.1", "8080", www, "shop.local", Path.Combine(dir, "files"));

        var keys = XDocument.Load(Path.Combine(dir, "metabase.xml")).Descendants("Key").ToList();
        // Single throws if the refused second call still wrote another IIsWebServer key.
        var site = keys.Single(k => (string)k.Attribute("Class") == "IIsWebServer");
        Assert.Equal("127.0.0.1:8080:shop.local", (string)site.Attribute("ServerBindings"));
        // The site's first child Key is read for the physical path and the application pool.
        Assert.Equal(www, (string)site.Element("Key").Attribute("Path"));
        Assert.Equal("welnoza", (string)site.Element("Key").Attribute("AppPoolId"));
        Assert.Equal("v4.0", (string)keys.Single(k => (string)k.Attribute("Class") == "IIsApplicationPool").Attribute("ManagedRuntimeVersion"));
        Assert.Contains("错误：网站已存在 127.0.0.1:8080:shop.local", messages);
    }

    [Fact]
    public void StepUpgradeWeb_copies_the_package_keeps_Web_config_and_sets_ApplicationVersion()
    {
        Make("www/Web.config", "<configuration><appSettings><add key=\"ApplicationVersion\" value=\"4.9.0\" /></appSettings></configuration>");
        Make("pkg/Views/Home/Index.cshtml", "new page");
        // The package ships its own lower-case web.config, which must not replace the site's
        // Web.config.
        Make("pkg/web.config", "<configuration />");
        new Steps().StepUpgradeWeb(Worker(), Path.Combine(dir, "www"), Path.Combine(dir, "pkg"), "5.0.6");

        Assert.Equal("new page", File.ReadAllText(Path.Combine(dir, "www/Views/Home/Index.cshtml")));
        // Single also proves that no second add element was written next to the updated one.
        var setting = XDocument.Load(Path.Combine(dir, "www/Web.config")).Descendants("add").Single();
        Assert.Equal("5.0.6", (string)setting.Attribute("value"));
    }

    [Fact]
    public void StepUpgradeDatabase_runs_only_the_scripts_after_the_current_version()
    {
        var log = Path.Combine(dir, "osql.log");
        var osql = Make("fakebin/osql.exe", "#!/bin/sh\necho \"$@\" >> '" + log + "'\n");
        Process.Start("chmod", "+x " + osql).WaitForExit();
        // ":" is the Unix PATH separator; putting fakebin first makes the routine find this osql
        // before any real one.
        Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(osql) + ":" + Environment.GetEnvironmentVariable("PATH"));
        // With the current version at 4.9.4, the scripts for 4.9.3 and 4.9.4 must be skipped and
        // the two later ones run.
        foreach (var v in new[] { "4.9.3", "4.9.4", "4.9.5", "5.0.0" })
            Make("pkg/Database/SqlScripts/Version" + v + ".sql", "select 1;");

        new Steps().StepUpgradeDatabase(Worker(), Path.Combine(dir, "pkg"), "127.0.0.1", "db9pm2c", "pwd", "4.9.4");

        var runs = File.ReadAllLines(log);
        Assert.Equal(2, runs.Length);
        // The same value is passed as the login (-U) and as the database name (-d).
        Assert.Contains("-U db9pm2c -P pwd -d db9pm2c", runs[0]);
        // The log shows the scripts run in ascending version order, 4.9.5 before 5.0.0.
        Assert.EndsWith("Version4.9.5.sql", runs[0]);
        Assert.EndsWith("Version5.0.0.sql", runs[1]);
    }

    [Fact]
    public void RestClient_gets_and_posts_to_Rest_Url()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        // Port 0 asks the OS for any free port, which is then released so HttpListener can bind to
        // it.
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        using (var listener = new HttpListener())
        {
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/api/");
            listener.Start();
            Task.Run(() =>
            {
                // The loop answers exactly two requests, one for each MakeRequest call below.
                for (int i = 0; i < 2; i++)
                {
                    var ctx = listener.GetContext();
                    var body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                    // Echoing the method, path and body lets the assertions see exactly what the
                    // client sent.
                    var answer = System.Text.Encoding.UTF8.GetBytes(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " " + body);
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            });
            // Rest_Url is static, so setting it here applies to every RestClient that is built
            // after it.
            RestClient.Rest_Url = "http://127.0.0.1:" + port + "/api/";

            // A GET carries no body, so the echo ends in a trailing space after the path.
            Assert.Equal("GET /api/version ", new RestClient("version").MakeRequest());
            Assert.Equal("POST /api/register {\"Code\":1}", new RestClient("register", HttpVerb.POST, "{\"Code\":1}").MakeRequest());
        }
    }
}
