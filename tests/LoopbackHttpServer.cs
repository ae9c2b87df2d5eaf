using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Serves the files of a folder over HTTP on 127.0.0.1.
    /// </summary>
    internal sealed class LoopbackHttpServer : IDisposable
    {
        private HttpListener m_listener = new HttpListener();
        private string m_strRoot;

        public LoopbackHttpServer(string strRoot)
        {
            m_strRoot = strRoot;
            // Port 0 lets the OS pick a free port.
            TcpListener tcpListener = new TcpListener(IPAddress.Loopback, 0);
            tcpListener.Start();
            int iPort = ((IPEndPoint)tcpListener.LocalEndpoint).Port;
            // The socket is stopped so that HttpListener can take the same port.
            tcpListener.Stop();

            BaseUrl = "http://127.0.0.1:" + iPort;
            // HttpListener prefixes must end with '/'.
            m_listener.Prefixes.Add(BaseUrl + "/");
            m_listener.Start();
            m_listener.BeginGetContext(OnRequest, null);
        }

        /// <summary>
        /// The server's URL, without a closing '/'.
        /// </summary>
        public string BaseUrl { get; private set; }

        /// <summary>
        /// How many requests the server has answered.
        /// </summary>
        public int RequestCount { get; private set; }

        /// <summary>
        /// Set while the server answers; a request that comes while it is reset waits until it is set.
        /// </summary>
        public ManualResetEvent Answering { get; } = new ManualResetEvent(true);

        private void OnRequest(IAsyncResult result)
        {
            HttpListenerContext context;
            try
            {
                context = m_listener.EndGetContext(result);
                // Listening resumes before this request is handled, so later requests are accepted
                // while this one waits on Answering.
                m_listener.BeginGetContext(OnRequest, null);
            }
            catch (Exception)
            {
                // EndGetContext throws once the listener is closed, which ends the loop.
                return;
            }

            // The count is raised before the wait, so a test can see that a request arrived while
            // it is still held.
            RequestCount++;
            Answering.WaitOne();
            // The URL path is unescaped and taken relative to the root folder.
            string strFile = Path.Combine(m_strRoot, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
            if (File.Exists(strFile))
            {
                byte[] arrContent = File.ReadAllBytes(strFile);
                context.Response.ContentLength64 = arrContent.Length;
                context.Response.OutputStream.Write(arrContent, 0, arrContent.Length);
            }
            else
            {
                context.Response.StatusCode = 404;
            }
            context.Response.Close();
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
