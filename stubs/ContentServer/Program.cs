// Stand-in for the app's servers: an HTTP proxy on 127.0.0.1 that answers `GET http://host/path` from <contentRoot>/<host>/<path>.
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

string project = AppContext.BaseDirectory;
while (project != null && !File.Exists(Path.Combine(project, "ContentServer.csproj")))
{
    project = Path.GetDirectoryName(project.TrimEnd('/', '\\'));
}
string root = Path.TrimEndingDirectorySeparator(Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(project ?? ".", "..", "content")));
TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 1 ? int.Parse(args[1]) : 8642);
listener.Start();
Console.WriteLine("listening on 127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => Serve(client, root));
}

static async Task Serve(TcpClient client, string root)
{
    using (client)
    using (NetworkStream stream = client.GetStream())
    {
        StreamReader reader = new StreamReader(stream, Encoding.Latin1);
        string[] request = ((await reader.ReadLineAsync()) ?? "").Split(' ');
        while (!string.IsNullOrEmpty(await reader.ReadLineAsync()))
        {
        }
        string status = "404 Not Found";
        string headers = "";
        byte[] body = Encoding.ASCII.GetBytes("Not Found");
        Uri uri;
        if (request[0] == "CONNECT")
        {
            status = "405 Method Not Allowed";
            body = Encoding.ASCII.GetBytes("CONNECT is not supported");
        }
        else if (request.Length < 3 || !Uri.TryCreate(request[1], UriKind.Absolute, out uri) || uri.Scheme != "http")
        {
            status = "400 Bad Request";
            body = Encoding.ASCII.GetBytes("Expected an absolute http URL");
        }
        else
        {
            string file = Path.GetFullPath(Path.Combine(root, uri.Host, Uri.UnescapeDataString(uri.AbsolutePath).TrimStart('/')));
            if (Directory.Exists(file))
            {
                file = Path.Combine(file, "index.html");
            }
            if (file.StartsWith(root + Path.DirectorySeparatorChar) && File.Exists(file))
            {
                status = "200 OK";
                body = File.ReadAllBytes(file);
                headers = "Last-Modified: " + File.GetLastWriteTimeUtc(file).ToString("r", CultureInfo.InvariantCulture) + "\r\n"
                    + (file.EndsWith(".gz") ? "Content-Encoding: gzip\r\n" : "");
            }
        }
        byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\n" + headers + "Connection: close\r\n\r\n");
        await stream.WriteAsync(head);
        if (request[0] != "HEAD")
        {
            await stream.WriteAsync(body);
        }
    }
}
