/*
 * Serves fixed HTTP responses to tests. The constructor finds a free loopback port, starts the
 * listener and then a background thread. Add and Stall fill a shared route table, which that
 * thread reads for each request until Dispose closes the listener.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>A local HTTP server on a free port: each path answers with its status and bytes, a stalled one never answers, others 404.</summary>
public sealed class TestServer : IDisposable
{
    readonly HttpListener listener = new HttpListener();
    readonly ConcurrentDictionary<string, (int status, byte[] body)> routes = new ConcurrentDictionary<string, (int, byte[])>();
    public readonly string url;

    public TestServer()
    {
        // Binding to port 0 lets the OS pick a free port. The probe is then stopped so that
        // HttpListener can take the same port.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        listener.Prefixes.Add(url);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Add(string path, byte[] body, int status = 200) => routes[path] = (status, body);

    /// <summary>
    /// A null body marks the path as stalled, and Serve treats it that way.
    /// </summary>
    public void Stall(string path) => routes[path] = (0, null);

    void Serve()
    {
        // Requests are handled one at a time on this single thread.
        while (true)
        {
            HttpListenerContext context;
            // Closing the listener makes GetContext throw, which ends the loop and the thread.
            try { context = listener.GetContext(); } catch (Exception) { return; }
            // Leading slashes are trimmed, so Add("a") answers "/a". Unknown paths get 404 with an
            // empty body.
            if (!routes.TryGetValue(context.Request.Url.AbsolutePath.TrimStart('/'), out var route)) route = (404, new byte[0]);
            // A stalled route is skipped without closing the response, so the client never gets an
            // answer.
            if (route.body == null) continue;
            context.Response.StatusCode = route.status;
            context.Response.ContentLength64 = route.body.Length;
            context.Response.OutputStream.Write(route.body, 0, route.body.Length);
            context.Response.Close();
        }
    }

    public void Dispose() => listener.Close();
}
