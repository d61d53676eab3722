// Stands in for HashiCorp Vault's KV v2 read API (engine mounted at secret/) for CertDaemon.
// Serves the secrets of the JSON file given as the argument, {"<name>": {"<field>": "<value>"}},
// read afresh on each request; no writes. A token given as the second argument must come in the
// X-Vault-Token header, else the answer is 403.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

var listener = new HttpListener();
listener.Prefixes.Add("http://localhost:8200/");
listener.Start();
while (true)
{
    var context = listener.GetContext();
    var secrets = JsonNode.Parse(File.ReadAllText(args[0])).AsObject();
    var path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
    JsonNode body = null;
    bool allowed = args.Length < 2 || context.Request.Headers["X-Vault-Token"] == args[1];
    if (allowed && path == "/v1/secret/metadata/" && context.Request.QueryString["list"] == "true" && secrets.Count > 0)
    {
        var keys = new JsonArray(secrets.Select(secret => JsonValue.Create(secret.Key)).ToArray());
        body = new JsonObject { ["data"] = new JsonObject { ["keys"] = keys } };
    }
    else if (allowed && path.StartsWith("/v1/secret/data/") && secrets[path.Substring("/v1/secret/data/".Length)] is JsonNode fields)
    {
        body = new JsonObject { ["data"] = new JsonObject { ["data"] = fields.DeepClone() } };
    }
    context.Response.StatusCode = !allowed ? 403 : body == null ? 404 : 200;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body?.ToJsonString() ?? "{\"errors\":[]}"));
    context.Response.Close();
}
