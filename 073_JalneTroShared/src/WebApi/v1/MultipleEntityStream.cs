using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JalneTro.Shared.WebApi.v1
{
    /// <summary>
    /// Several entities in one stream. Each entity is its header count, the header key/value
    /// pairs, whether content follows, the content length and the content bytes; a null entity
    /// is written without headers and content. Strings are length-prefixed UTF-8.
    /// </summary>
    public class MultipleEntityStream<T> : Stream
    {
        private readonly IEnumerable<T> _entities;
        private readonly EntityExtractContentMethod<T> _content;
        private readonly EntityExtractHeaderMethod<T> _header;
        private MemoryStream _buffer;

        public MultipleEntityStream(IEnumerable<T> entities, EntityExtractContentMethod<T> content, EntityExtractHeaderMethod<T> header)
        {
            _entities = entities;
            _content = content;
            _header = header;
        }

        /// <summary>
        /// The number of bytes the stream yields in all.
        /// </summary>
        public long CalculateTotalLength()
        {
            return Buffer.Length;
        }

        private MemoryStream Buffer
        {
            get
            {
                if (_buffer == null)
                {
                    _buffer = new MemoryStream();
                    using (var writer = new BinaryWriter(_buffer, Encoding.UTF8, true))
                    {
                        foreach (var entity in _entities)
                        {
                            var headers = entity == null ? new KeyValuePair<string, string>[0] : (ICollection<KeyValuePair<string, string>>)_header(entity);
                            writer.Write(headers.Count);
                            foreach (var header in headers)
                            {
                                writer.Write(header.Key ?? string.Empty);
                                writer.Write(header.Value ?? string.Empty);
                            }
                            writer.Write(entity != null);
                            if (entity != null)
                            {
                                using (var content = _content(entity, out var contentLength))
                                {
                                    writer.Write(contentLength);
                                    writer.Flush();
                                    content.CopyTo(_buffer);
                                }
                            }
                        }
                    }
                    _buffer.Position = 0;
                }
                return _buffer;
            }
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        public override long Length => CalculateTotalLength();

        public override long Position
        {
            get => Buffer.Position;
            set => throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return Buffer.Read(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _buffer?.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Reads the entities of a MultipleEntityStream one after another.
    /// </summary>
    public class MultipleEntityStreamReader<T> : IDisposable
    {
        private readonly Stream _stream;
        private readonly EntityReaderMethod<T> _reader;
        private readonly BinaryReader _binaryReader;

        public MultipleEntityStreamReader(Stream stream, EntityReaderMethod<T> reader)
        {
            _stream = stream;
            _reader = reader;
            _binaryReader = new BinaryReader(stream, Encoding.UTF8, true);
        }

        /// <summary>
        /// The reader method gets the entity's headers and exactly its content bytes.
        /// </summary>
        public T ReadNextEntity()
        {
            var headerCount = _binaryReader.ReadInt32();
            var headers = new Dictionary<string, string>();
            for (var i = 0; i < headerCount; i++)
            {
                var key = _binaryReader.ReadString();
                headers[key] = _binaryReader.ReadString();
            }
            var isAvailable = _binaryReader.ReadBoolean();
            var content = new MemoryStream(isAvailable ? _binaryReader.ReadBytes(_binaryReader.ReadInt32()) : new byte[0]);
            return _reader(isAvailable, headers, content);
        }

        public void Dispose()
        {
            _binaryReader.Dispose();
        }
    }
}
