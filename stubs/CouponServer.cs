// Stand-in for the coupon server that CodeManager asks: a small HTTP server on 127.0.0.1, on a free
// port, that answers "?action=redeem&coupon=N" with "Redeemed: " and a fresh code for coupon N.
// Any other request gets an error status.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

public sealed class CouponServer : IDisposable
{
    readonly HttpListener m_listener = new HttpListener();

    /// <summary>The address to put the query after, such as "http://127.0.0.1:5000/".</summary>
    public string Url { get; }

    public CouponServer()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
        probe.Stop();
        m_listener.Prefixes.Add(Url);
        m_listener.Start();
        Task.Run(Serve);
    }

    async Task Serve()
    {
        while (m_listener.IsListening)
        {
            HttpListenerContext context;
            try { context = await m_listener.GetContextAsync(); }
            catch (Exception) { return; }
            var query = context.Request.QueryString;
            string body = "Unknown request";
            context.Response.StatusCode = 400;
            if (query["action"] == "redeem" && int.TryParse(query["coupon"], out int coupon))
            {
                body = $"Redeemed: {coupon}-{System.Random.Shared.Next(0x10000, 0x100000):X5}";
                context.Response.StatusCode = 200;
            }
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }

    public void Dispose() => m_listener.Close();
}
