// A stand-in for Unity's WWW, WWWForm and AssetBundle, written from the game's calls; requests finish at once.
// AssetBundle file format (this stand-in's own): plain UTF-8 text, one asset name a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWWForm
    {
        internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }
    }

    public class WWW : IDisposable
    {
        /// <summary>
        /// The five-second timeout belongs to this stub; Unity's WWW sets no timeout.
        /// </summary>
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public string url;
        public byte[] bytes = new byte[0];
        public string error;

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public AssetBundle assetBundle
        {
            get { return error == null ? new AssetBundle(text) : null; }
        }

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
                Http(form);
            else
                ReadFile();
        }

        void ReadFile()
        {
            string path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                path = path.Substring(7);
            if (path.StartsWith("/"))
                path = "/" + path.TrimStart('/');
            if (File.Exists(path))
                bytes = File.ReadAllBytes(path);
            else
                error = "Couldn't open file " + path;
        }

        // WWW_HOSTS ("host:port=ip:port,...") points a service address at this machine.
        void Http(WWWForm form)
        {
            UriBuilder uri = new UriBuilder(url);
            string authority = uri.Host + ":" + uri.Port;
            foreach (string pair in (System.Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Trim().Split('=');
                if (kv.Length == 2 && kv[0].Equals(authority, StringComparison.OrdinalIgnoreCase))
                {
                    string[] to = kv[1].Split(':');
                    uri.Host = to[0];
                    uri.Port = int.Parse(to[1]);
                }
            }
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri.Uri);
            if (form != null)
                request.Content = new FormUrlEncodedContent(form.fields);
            try
            {
                HttpResponseMessage response = client.Send(request);
                bytes = response.Content.ReadAsByteArrayAsync().Result;
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.InnerException != null ? e.InnerException.Message : e.Message;
            }
        }

        /// <summary>
        /// Dispose does nothing here, while Unity's Dispose aborts an unfinished request and frees
        /// its resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AssetBundle : Object
    {
        string[] names;

        internal AssetBundle(string content)
        {
            names = content.Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        }

        // Blank assets of type T carrying the bundle's names.
        public T[] LoadAllAssets<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (string n in names)
            {
                T asset = (T)Activator.CreateInstance(typeof(T), true);
                asset.name = n;
                list.Add(asset);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Unload does nothing in this stub. Unity frees the bundle and, when the flag is true,
        /// also the objects loaded from it.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
        }
    }
}
