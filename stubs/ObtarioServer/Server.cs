// Stand-in for the Obtario web server, which can't be had here: it takes the file that the add-in
// uploads (multipart/form-data, as WebClient.UploadFile sends it) with Basic authentication against
// one user name and password, and stores it under its own file name in a folder.
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace ObtarioServer
{
    public class Server
    {
        readonly HttpListener m_listener = new HttpListener();
        readonly string m_user;
        readonly string m_password;
        readonly string m_folder;

        public Server(string prefix, string user, string password, string folder)
        {
            m_listener.Prefixes.Add(prefix);
            m_listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
            m_user = user;
            m_password = password;
            m_folder = folder;
            Directory.CreateDirectory(folder);
        }

        public void Start() { m_listener.Start(); }

        public void Stop() { m_listener.Close(); }

        /// <summary>Answers requests until the server is stopped.</summary>
        public void Run()
        {
            try
            {
                while (true)
                    Answer(m_listener.GetContext());
            }
            catch (HttpListenerException) { }
            catch (ObjectDisposedException) { }
        }

        void Answer(HttpListenerContext context)
        {
            HttpListenerBasicIdentity identity = (HttpListenerBasicIdentity)context.User.Identity;
            if (identity.Name != m_user || identity.Password != m_password)
                context.Response.StatusCode = 401;
            else
            {
                StreamContent content = new StreamContent(context.Request.InputStream);
                content.Headers.ContentType = MediaTypeHeaderValue.Parse(context.Request.ContentType);
                foreach (HttpContent part in content.ReadAsMultipartAsync().Result.Contents)
                {
                    // A client may send a whole path, with either separator, as the file name.
                    string name = Path.GetFileName(part.Headers.ContentDisposition.FileName.Trim('"').Replace('\\', '/'));
                    File.WriteAllBytes(Path.Combine(m_folder, name), part.ReadAsByteArrayAsync().Result);
                }
                context.Response.StatusCode = 200;
            }
            context.Response.Close();
        }

        static int Main(string[] args)
        {
            if (args.Length != 4)
            {
                Console.Error.WriteLine("usage: ObtarioServer.exe PREFIX USER PASSWORD FOLDER   (PREFIX such as http://localhost:8088/)");
                return 2;
            }
            Server server = new Server(args[0], args[1], args[2], args[3]);
            server.Start();
            Console.WriteLine("Obtario server stand-in listening on " + args[0] + ", storing uploads in " + args[3]);
            server.Run();
            return 0;
        }
    }
}
