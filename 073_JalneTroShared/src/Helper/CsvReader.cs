using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Reads delimited text one record (line) at a time; a field in double quotes may hold the
    /// delimiter, and "" inside it stands for one quote.
    /// </summary>
    public class CsvReader : ICsvAbstract
    {
        private readonly StreamReader _reader;

        public CsvReader(Stream stream, int bufferSize)
        {
            // StreamReader refuses a buffer of zero, which an empty stream's length would give.
            _reader = new StreamReader(stream, Encoding.UTF8, true, Math.Max(bufferSize, 1));
            Delimiter = ',';
            Values = new string[0];
        }

        public char Delimiter { get; set; }

        /// <summary>
        /// The fields of the current record.
        /// </summary>
        public string[] Values { get; private set; }

        public int FieldCount => Values.Length;

        public string this[int index] => Values[index];

        /// <summary>
        /// Moves to the next record; false at the end of the stream.
        /// </summary>
        public bool Read()
        {
            string line = _reader.ReadLine();
            if (line == null)
            {
                return false;
            }

            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < line.Length; i++)
            {
                char c = line[i];
                if (quoted)
                {
                    if (c != '"')
                        field.Append(c);
                    else if (i + 1 < line.Length && line[i + 1] == '"')
                        field.Append(line[++i]);
                    else
                        quoted = false;
                }
                else if (c == '"')
                    quoted = true;
                else if (c == Delimiter)
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else
                    field.Append(c);
            }
            fields.Add(field.ToString());
            Values = fields.ToArray();
            return true;
        }

        public void Close()
        {
            _reader.Close();
        }
    }
}
