// Stand-in for the game's gift-code service: answers the exchange request DataProp sends from the codes in codes.json.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

int port = args.Length > 0 ? int.Parse(args[0]) : 18080;
JsonObject codes = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "codes.json"))).AsObject();
JsonSerializerOptions opts = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

HttpListener listener = new HttpListener();
listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + port);

while (true)
{
    HttpListenerContext ctx = listener.GetContext();
    try { Answer(ctx); }
    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
}

void Answer(HttpListenerContext ctx)
{
    string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
    string msg = null;
    foreach (string pair in body.Split('&'))
        if (pair.StartsWith("msg=")) msg = WebUtility.UrlDecode(pair.Substring(4));

    string code = null;
    try { code = (string)JsonNode.Parse(msg ?? "")?["giftCode"]; } catch (Exception) { }

    JsonObject answer;
    JsonNode entry = code == null ? null : codes[code];
    if (entry == null)
        answer = new JsonObject { ["result"] = "1", ["msg"] = "兑换码不存在" };
    else if ((bool)entry["used"])
        answer = new JsonObject { ["result"] = "2", ["msg"] = "兑换码已被使用" };
    else
    {
        // A code pays once: from now on it answers "used".
        entry["used"] = true;
        answer = new JsonObject { ["result"] = "0", ["giftProps"] = entry["giftProps"].DeepClone() };
    }

    string text = answer.ToJsonString(opts);
    Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.AbsolutePath + " code=" + code + " -> " + text);
    byte[] bytes = Encoding.UTF8.GetBytes(text);
    ctx.Response.ContentType = "application/json; charset=utf-8";
    ctx.Response.ContentLength64 = bytes.Length;
    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
    ctx.Response.Close();
}
