// A stand-in for the Steam community site, which can't be reached here; only the tests use it.
// It is written from its one caller, SteamService.GetSteamNames, and answers only what that
// caller asks for: a profile's XML (profile/steamID, profile/avatarMedium) and the avatar itself.

using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace DD2SaveManager.Stubs;

/// <summary>
/// An HTTP server on 127.0.0.1, at a free port, that serves the profiles it is given:
/// <c>GET /profiles/{id}?xml=1</c> gives the profile XML, whose avatarMedium points at
/// <c>/avatars/{id}</c> on this server, which gives the avatar's bytes. An id it does not hold
/// gets 404 and no profile.
/// </summary>
public sealed class SteamCommunity : IDisposable
{
    private readonly ConcurrentDictionary<long, (string Name, byte[] Avatar)> _profiles = new();
    private readonly HttpListener _listener = new();

    /// <summary>
    /// The address to give the program in place of the real site's, without a trailing slash.
    /// </summary>
    public string BaseAddress { get; }

    public SteamCommunity()
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();

        BaseAddress = $"http://127.0.0.1:{port}";
        _listener.Prefixes.Add(BaseAddress + "/");
        _listener.Start();
        _ = Serve();
    }

    /// <summary>
    /// Holds a profile under its 64-bit profile id.
    /// </summary>
    public void AddProfile(long profileId, string name, byte[] avatar) => _profiles[profileId] = (name, avatar);

    private async Task Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = await _listener.GetContextAsync();
            }
            catch (Exception) when (!_listener.IsListening)
            {
                return;
            }

            Answer(context);
        }
    }

    private void Answer(HttpListenerContext context)
    {
        var segments = context.Request.Url!.AbsolutePath.Trim('/').Split('/');
        byte[]? body = null;
        if (segments.Length == 2 && long.TryParse(segments[1], out var id) && _profiles.TryGetValue(id, out var profile))
        {
            if (segments[0] == "profiles" && context.Request.QueryString["xml"] == "1")
            {
                var xml = new XElement("profile",
                    new XElement("steamID", profile.Name),
                    new XElement("avatarMedium", $"{BaseAddress}/avatars/{id}"));
                body = Encoding.UTF8.GetBytes(xml.ToString());
                context.Response.ContentType = "text/xml; charset=utf-8";
            }
            else if (segments[0] == "avatars")
            {
                body = profile.Avatar;
                context.Response.ContentType = "image/jpeg";
            }
        }

        context.Response.StatusCode = body is null ? 404 : 200;
        if (body is not null)
            context.Response.OutputStream.Write(body);
        context.Response.Close();
    }

    public void Dispose() => _listener.Close();
}
