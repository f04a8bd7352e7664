// Stand-in replacement for the JalneTro web service, which can't be had here: the service side of the MTOM encoding
// of the client's WSHttpBinding. Mono's MTOM reader cannot read the requests of Mono's MTOM writer (it fails with
// "MIME content type header is invalid": the HTTP header lacks the boundary, which the writer puts into the body), so
// this encoder takes the MIME parts itself, puts the attachments back into the envelope as base64 and reads it as
// SOAP 1.2 text; replies go out as MTOM with the envelope as the only part.
using System;
using System.IO;
using System.Linq;
using System.Net.Mime;
using System.ServiceModel.Channels;
using System.Text;
using System.Xml.Linq;

namespace JalneTroService
{
    public class MtomServerEncodingBindingElement : MessageEncodingBindingElement
    {
        private readonly TextMessageEncodingBindingElement text = new TextMessageEncodingBindingElement(MessageVersion.Soap12WSAddressing10, Encoding.UTF8);

        public override MessageVersion MessageVersion
        {
            get => text.MessageVersion;
            set => text.MessageVersion = value;
        }

        public override MessageEncoderFactory CreateMessageEncoderFactory() => new Factory(text.CreateMessageEncoderFactory().Encoder);

        public override BindingElement Clone() => new MtomServerEncodingBindingElement();

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            context.BindingParameters.Add(this);
            return context.BuildInnerChannelListener<TChannel>();
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context) => context.CanBuildInnerChannelListener<TChannel>();

        private class Factory : MessageEncoderFactory
        {
            public Factory(MessageEncoder text)
            {
                Encoder = new MtomServerEncoder(text);
            }

            public override MessageEncoder Encoder { get; }

            public override MessageVersion MessageVersion => Encoder.MessageVersion;
        }
    }

    public class MtomServerEncoder : MessageEncoder
    {
        private const string Boundary = "jalnetro-mtom-boundary";
        private const string Start = "<envelope@jalnetro>";
        private static readonly XNamespace Xop = "http://www.w3.org/2004/08/xop/include";
        private readonly MessageEncoder text;

        public MtomServerEncoder(MessageEncoder text)
        {
            this.text = text;
        }

        public override string ContentType => $"multipart/related; type=\"application/xop+xml\"; start=\"{Start}\"; boundary=\"{Boundary}\"; start-info=\"application/soap+xml\"";

        public override string MediaType => "multipart/related";

        public override MessageVersion MessageVersion => text.MessageVersion;

        public override bool IsContentTypeSupported(string contentType) => contentType.StartsWith(MediaType, StringComparison.OrdinalIgnoreCase) || text.IsContentTypeSupported(contentType);

        public override Message ReadMessage(ArraySegment<byte> buffer, BufferManager bufferManager, string contentType)
        {
            var bytes = buffer.Array.Skip(buffer.Offset).Take(buffer.Count).ToArray();
            bufferManager.ReturnBuffer(buffer.Array);
            return Read(bytes, contentType);
        }

        public override Message ReadMessage(Stream stream, int maxSizeOfHeaders, string contentType)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            return Read(memory.ToArray(), contentType);
        }

        /// <summary>
        /// Finds the boundary in the content type, else in the MIME headers at the start of the body, and reads the
        /// root part (the start part, else the first) with its xop:Include elements replaced by their parts.
        /// </summary>
        private Message Read(byte[] body, string contentType)
        {
            if (!contentType.StartsWith(MediaType, StringComparison.OrdinalIgnoreCase))
                return text.ReadMessage(new MemoryStream(body), int.MaxValue, contentType);

            var latin = Encoding.GetEncoding("ISO-8859-1");
            var all = latin.GetString(body);
            var type = new ContentType(contentType.Replace("type=application/xop+xml", "type=\"application/xop+xml\""));
            if (type.Boundary == null)
            {
                var headerEnd = all.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                var header = all.Substring(0, headerEnd).Split(new[] { "\r\n" }, StringSplitOptions.None)
                                .First(l => l.StartsWith("Content-Type:", StringComparison.OrdinalIgnoreCase));
                type = new ContentType(header.Substring("Content-Type:".Length).Trim());
            }

            var parts = all.Split(new[] { "--" + type.Boundary }, StringSplitOptions.None).Skip(1).Where(p => !p.StartsWith("--"))
                           .Select(p =>
                           {
                               var split = p.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                               var id = p.Substring(0, split).Split(new[] { "\r\n" }, StringSplitOptions.None)
                                         .Where(l => l.StartsWith("Content-ID:", StringComparison.OrdinalIgnoreCase))
                                         .Select(l => l.Substring("Content-ID:".Length).Trim().Trim('<', '>')).FirstOrDefault();
                               var content = p.Substring(split + 4);
                               return new { Id = id, Content = latin.GetBytes(content.EndsWith("\r\n") ? content.Substring(0, content.Length - 2) : content) };
                           }).ToList();
            var start = type.Parameters["start"]?.Trim('<', '>');
            var root = parts.FirstOrDefault(p => p.Id == start) ?? parts[0];

            var envelope = XDocument.Parse(Encoding.UTF8.GetString(root.Content));
            foreach (var include in envelope.Descendants(Xop + "Include").ToList())
            {
                var id = Uri.UnescapeDataString(((string)include.Attribute("href")).Substring("cid:".Length));
                include.ReplaceWith(Convert.ToBase64String(parts.First(p => p.Id == id).Content));
            }
            return text.ReadMessage(new MemoryStream(Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting))), int.MaxValue, "application/soap+xml; charset=utf-8");
        }

        public override ArraySegment<byte> WriteMessage(Message message, int maxMessageSize, BufferManager bufferManager, int messageOffset)
        {
            var memory = new MemoryStream();
            WriteMessage(message, memory);
            var bytes = memory.ToArray();
            var buffer = bufferManager.TakeBuffer(bytes.Length + messageOffset);
            Array.Copy(bytes, 0, buffer, messageOffset, bytes.Length);
            return new ArraySegment<byte>(buffer, messageOffset, bytes.Length);
        }

        public override void WriteMessage(Message message, Stream stream)
        {
            var envelope = new MemoryStream();
            text.WriteMessage(message, envelope);
            var head = Encoding.ASCII.GetBytes($"--{Boundary}\r\nContent-ID: {Start}\r\nContent-Transfer-Encoding: 8bit\r\n" +
                                              "Content-Type: application/xop+xml;charset=utf-8;type=\"application/soap+xml\"\r\n\r\n");
            var tail = Encoding.ASCII.GetBytes($"\r\n--{Boundary}--\r\n");
            stream.Write(head, 0, head.Length);
            envelope.WriteTo(stream);
            stream.Write(tail, 0, tail.Length);
        }
    }
}
