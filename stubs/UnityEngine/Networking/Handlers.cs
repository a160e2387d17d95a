// Stand-in for UnityEngine.Networking's download, upload and certificate handlers and multipart form sections: what a request receives and sends.
using System;
using System.IO;
using System.Text;

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        public byte[] data => GetData();
        public string text => GetText();

        protected virtual byte[] GetData() => null;

        protected virtual string GetText()
        {
            byte[] bytes = GetData();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        protected virtual bool ReceiveData(byte[] data, int dataLength) => true;

        [Obsolete("Use ReceiveContentLengthHeader")]
        protected virtual void ReceiveContentLength(int contentLength) { }

        protected virtual void CompleteContent() { }

        protected virtual float GetProgress() => 0f;

        public virtual void Dispose() { }

        // The size of the pieces the request hands over.
        internal virtual int ChunkSize => 64 * 1024;

        // False when the handler refuses the data: the request is then aborted, as the engine does.
        internal virtual bool Receive(byte[] chunk) => ReceiveData(chunk, chunk.Length);

#pragma warning disable CS0618
        internal void ContentLength(long length) => ReceiveContentLength((int)length);
#pragma warning restore CS0618

        internal void Complete() => CompleteContent();
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        readonly MemoryStream m_Bytes = new MemoryStream();

        protected override byte[] GetData() => m_Bytes.ToArray();

        protected override bool ReceiveData(byte[] data, int dataLength)
        {
            m_Bytes.Write(data, 0, dataLength);
            return true;
        }
    }

    // The data comes in the preallocated buffer, a buffer's length at most at a time.
    public class DownloadHandlerScript : DownloadHandler
    {
        readonly byte[] m_Buffer;

        public DownloadHandlerScript(byte[] preallocatedBuffer)
        {
            m_Buffer = preallocatedBuffer;
        }

        internal override int ChunkSize => m_Buffer.Length;

        internal override bool Receive(byte[] chunk)
        {
            for (int start = 0; start < chunk.Length; start += m_Buffer.Length)
            {
                int length = Math.Min(m_Buffer.Length, chunk.Length - start);
                Array.Copy(chunk, start, m_Buffer, 0, length);
                if (!ReceiveData(m_Buffer, length))
                    return false;
            }
            return true;
        }
    }

    public class UploadHandler : IDisposable
    {
        internal byte[] m_Data;

        public byte[] data => m_Data;
        public string contentType { get; set; }

        public void Dispose() { }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            m_Data = data;
        }
    }

    // Requests go to 127.0.0.1 over plain HTTP: no certificate is ever presented.
    public class CertificateHandler
    {
        protected virtual bool ValidateCertificate(byte[] certificateData) => false;
    }

    public interface IMultipartFormSection
    {
        string sectionName { get; }
        byte[] sectionData { get; }
    }
}
