// Stand-in for the Zonos endpoint that the appSetting zonosurl names, for running ZonosApp on this machine.
// Usage: ZonosHook <url> <service token>. It listens on the url and answers each POST: 401 when its
// serviceToken header is not the token, 400 when its body is not JSON, else 200 with the zonos-version
// header it got and the JSON it received.
using System.Net;
using System.Text;
using System.Text.Json;

var listener = new HttpListener();
listener.Prefixes.Add(args[0]);
listener.Start();
Console.WriteLine("Zonos stand-in listening on " + args[0]);
while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    int status;
    object answer;
    using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
    {
        var body = reader.ReadToEnd();
        if (request.Headers["serviceToken"] != args[1])
        {
            (status, answer) = (401, new { message = "serviceToken is not valid" });
        }
        else
        {
            try
            {
                using var json = JsonDocument.Parse(body);
                (status, answer) = (200, new { version = request.Headers["zonos-version"], received = json.RootElement.Clone() });
            }
            catch (JsonException)
            {
                (status, answer) = (400, new { message = "body is not JSON" });
            }
        }
    }
    var bytes = JsonSerializer.SerializeToUtf8Bytes(answer);
    context.Response.StatusCode = status;
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes);
    context.Response.Close();
}
