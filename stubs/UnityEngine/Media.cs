// Stand-in for the Unity engine's downloads and images (not rebuilt; nothing is rendered): WWW loads
// the bytes of a file or of an address on this machine, and a texture that could not load is blank.
using System;
using System.IO;
using System.Net.Http;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient http = new HttpClient();

        public readonly string url;
        public readonly byte[] bytes = new byte[0];
        public readonly string error;

        public WWW(string url)
        {
            this.url = url;
            try
            {
                Uri uri = new Uri(url, UriKind.RelativeOrAbsolute);
                if (!uri.IsAbsoluteUri || uri.IsFile)
                {
                    bytes = File.ReadAllBytes(uri.IsAbsoluteUri ? uri.LocalPath : url);
                }
                else if (uri.IsLoopback)
                {
                    bytes = http.GetByteArrayAsync(uri).Result;
                }
                else
                {
                    error = "Only files and addresses on this machine load here";
                }
            }
            catch (Exception e)
            {
                error = e.Message;
            }
        }

        /// <summary>
        /// Loaded in the constructor, so a coroutine yielding it goes on at once.
        /// </summary>
        public override bool keepWaiting
        {
            get { return false; }
        }

        public Texture2D texture
        {
            get { return new Texture2D(bytes); }
        }
    }

    public class Texture2D : Object
    {
        /// <summary>
        /// The encoded image; empty for a blank texture.
        /// </summary>
        public readonly byte[] data;

        internal Texture2D(byte[] data)
        {
            this.data = data;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;
        public Vector2 pivot;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot };
        }
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }
    }

    public struct Rect
    {
        public Vector2 position;
        public Vector2 size;

        public Rect(Vector2 position, Vector2 size)
        {
            this.position = position;
            this.size = size;
        }
    }
}
