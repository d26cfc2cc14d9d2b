// Stand-in for the league's online spreadsheet web service and for Slack's incoming webhook (not
// their code). A table is the file NAME.json in the data folder, '/' written as '-'.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;

/// <summary>
/// Answers HTTP on a loopback port from a background task started by Start: a GET returns the
/// data-folder file named by the path's last segment or 404; a POST to /slack prints its payload
/// field; a getTable form returns the table's JSON array or "[]"; createObject appends the other
/// form fields as one row and rewrites the file; Stop ends the loop.
/// </summary>
public class SheetServer
{
    readonly HttpListener listener = new HttpListener();
    readonly string dataFolder;
    readonly TextWriter output;

    /// <summary>Listens on 127.0.0.1 only; what /slack is sent is written to output.</summary>
    public SheetServer(int port, string dataFolder, TextWriter output)
    {
        this.dataFolder = dataFolder;
        this.output = output;
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public void Start()
    {
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop()
    {
        listener.Close();
    }

    async Task Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await listener.GetContextAsync();
            }
            catch (Exception) when (!listener.IsListening)
            {
                return;
            }
            Handle(context);
        }
    }

    void Handle(HttpListenerContext context)
    {
        int status = 200;
        string answer = string.Empty;
        byte[] body = null;
        string path = context.Request.Url.AbsolutePath;
        if (context.Request.HttpMethod == "GET")
        {
            string file = Path.Combine(dataFolder, Path.GetFileName(path));
            if (File.Exists(file))
                body = File.ReadAllBytes(file);
            else
                status = 404;
        }
        else
        {
            NameValueCollection form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            if (path == "/slack")
            {
                lock (output)
                    output.WriteLine("slack: " + form["payload"]);
                answer = "ok";
            }
            else if (form["action"] == "getTable")
            {
                string file = TableFile(form["table"]);
                answer = File.Exists(file) ? File.ReadAllText(file) : "[]";
            }
            else if (form["action"] == "createObject")
            {
                string file = TableFile(form["table"]);
                JsonArray rows = File.Exists(file) ? (JsonArray)JsonNode.Parse(File.ReadAllText(file)) : new JsonArray();
                JsonObject row = new JsonObject();
                foreach (string column in form.AllKeys.Where(k => k != "action" && k != "table"))
                    row[column] = form[column];
                rows.Add(row);
                File.WriteAllText(file, rows.ToJsonString());
                answer = "{\"result\":\"OK\"}";
            }
            else
            {
                status = 400;
                answer = "unknown action";
            }
        }
        context.Response.StatusCode = status;
        body ??= Encoding.UTF8.GetBytes(answer);
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    string TableFile(string table)
    {
        return Path.Combine(dataFolder, table.Replace('/', '-') + ".json");
    }
}
