// Stand-in for UnityEngine.Networking: only file:// addresses are served (the game reads mod preview images with it);
// the texture's size is read from the PNG file.
using System;
using System.IO;

namespace UnityEngine.Networking
{
    public class UnityWebRequest : IDisposable
    {
        private readonly string _url;

        internal UnityWebRequest(string url)
        {
            _url = url;
        }

        internal byte[] data { get; private set; }

        public string error { get; private set; }

        public bool isDone { get; private set; }

        public bool isHttpError => false;

        public bool isNetworkError => error != null;

        public AsyncOperation SendWebRequest()
        {
            var uri = new Uri(_url);
            if (uri.IsFile && File.Exists(uri.LocalPath))
            {
                data = File.ReadAllBytes(uri.LocalPath);
            }
            else
            {
                error = "Cannot connect to destination host";
            }
            isDone = true;
            // The request is finished before this returns, whereas Unity's finishes over later
            // frames. isHttpError stays false whatever the outcome.
            return new AsyncOperation();
        }

        public void Dispose()
        {
        }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri)
        {
            return new UnityWebRequest(uri);
        }
    }

    public static class DownloadHandlerTexture
    {
        public static Texture2D GetContent(UnityWebRequest www)
        {
            var texture = new Texture2D();
            texture.LoadImage(www.data);
            return texture;
        }
    }
}
