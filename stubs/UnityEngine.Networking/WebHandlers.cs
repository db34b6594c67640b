// Stand-in for the Unity engine's web request handlers: the body sent and the body received.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Receives the response body. The stand-in feeds it through the same virtuals as Unity
    /// (ReceiveContentLength, ReceiveData in chunks, CompleteContent), so a DownloadHandlerScript
    /// subclass sees what it would see in the engine.
    /// </summary>
    public abstract class DownloadHandler : IDisposable
    {
        private const int ChunkSize = 16 * 1024;

        /// <summary>Charset named by the response's Content-Type, if any.</summary>
        protected string mCharset;

        public bool isDone { get; private set; }

        public byte[] data
        {
            get { return GetData(); }
        }

        public string text
        {
            get { return GetText(); }
        }

        protected virtual byte[] GetData()
        {
            return null;
        }

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? "" : TextEncoding().GetString(bytes);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength)
        {
            return true;
        }

        protected virtual void ReceiveContentLength(int contentLength)
        {
        }

        protected virtual void ReceiveContentLengthHeader(ulong contentLength)
        {
            ReceiveContentLength((int)contentLength);
        }

        protected virtual void CompleteContent()
        {
        }

        protected virtual float GetProgress()
        {
            return isDone ? 1f : 0f;
        }

        public virtual void Dispose()
        {
        }

        protected Encoding TextEncoding()
        {
            if (!string.IsNullOrEmpty(mCharset))
            {
                try
                {
                    return Encoding.GetEncoding(mCharset.Trim('"'));
                }
                catch (ArgumentException)
                {
                }
            }
            return Encoding.UTF8;
        }

        internal void Receive(byte[] body, string charset)
        {
            mCharset = charset;
            ReceiveContentLengthHeader((ulong)body.Length);
            for (int offset = 0; offset < body.Length; offset += ChunkSize)
            {
                int length = Math.Min(ChunkSize, body.Length - offset);
                byte[] chunk = new byte[length];
                Buffer.BlockCopy(body, offset, chunk, 0, length);
                if (!ReceiveData(chunk, length))
                {
                    break;
                }
            }
        }

        internal void Complete()
        {
            isDone = true;
            CompleteContent();
        }
    }

    /// <summary>Keeps the whole body in memory.</summary>
    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        private readonly MemoryStream mBuffer = new MemoryStream();

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            mBuffer.Write(data, 0, dataLength);
            return true;
        }

        protected override byte[] GetData()
        {
            return mBuffer.ToArray();
        }
    }

    /// <summary>Writes the body to a file (created with its folder; replaced as a whole).</summary>
    public sealed class DownloadHandlerFile : DownloadHandler
    {
        private readonly string mPath;
        private FileStream mStream;

        public DownloadHandlerFile(string path)
        {
            mPath = path;
        }

        protected override void ReceiveContentLengthHeader(ulong contentLength)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(mPath));
            Directory.CreateDirectory(folder);
            mStream = new FileStream(mPath, FileMode.Create, FileAccess.Write);
        }

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            mStream.Write(data, 0, dataLength);
            return true;
        }

        protected override void CompleteContent()
        {
            if (mStream != null)
            {
                mStream.Dispose();
                mStream = null;
            }
        }

        protected override byte[] GetData()
        {
            throw new NotSupportedException("Raw data access is not supported");
        }

        protected override string GetText()
        {
            throw new NotSupportedException("String access is not supported");
        }

        public override void Dispose()
        {
            CompleteContent();
        }
    }

    /// <summary>Base for a handler written by the program: override ReceiveData and friends.</summary>
    public class DownloadHandlerScript : DownloadHandler
    {
        public DownloadHandlerScript()
        {
        }

        public DownloadHandlerScript(byte[] preallocatedBuffer)
        {
        }
    }

    /// <summary>Holds the request body.</summary>
    public abstract class UploadHandler : IDisposable
    {
        public byte[] data { get; protected set; }
        /// <summary>Sent as Content-Type unless the request sets that header itself.</summary>
        public string contentType { get; set; }

        public virtual void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            this.data = data;
            contentType = "application/octet-stream";
        }
    }
}
