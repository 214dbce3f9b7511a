using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CyneNor.Server.IO
{
    /// <summary>
    /// Reads delimited text one record per line. A field may be wrapped in quotes, with a doubled
    /// quote standing for one; with SupportsMultiline a quoted field may span lines.
    /// </summary>
    public class CsvReader
    {
        private readonly TextReader _reader;
        private readonly char _delimiter;
        private string[] _headers;
        private List<string> _fields = new List<string>();

        public CsvReader(TextReader reader, bool hasHeaders, char delimiter)
        {
            _reader = reader;
            _delimiter = delimiter;
            HasHeaders = hasHeaders;
        }

        public bool HasHeaders { get; }

        public bool SupportsMultiline { get; set; } = true;

        public int FieldCount => _fields.Count;

        public string this[int field] => _fields[field];

        public string[] GetFieldHeaders()
        {
            if (_headers == null)
            {
                _headers = HasHeaders && ReadLine() ? _fields.ToArray() : new string[0];
                _fields = new List<string>();
            }
            return _headers;
        }

        public bool ReadNextRecord()
        {
            GetFieldHeaders();
            return ReadLine();
        }

        private bool ReadLine()
        {
            string line = _reader.ReadLine();
            if (line == null)
                return false;
            _fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            for (int i = 0; ; i++)
            {
                if (i == line.Length)
                {
                    string next;
                    if (quoted && SupportsMultiline && (next = _reader.ReadLine()) != null)
                    {
                        field.Append('\n');
                        line = next;
                        i = -1;
                        continue;
                    }
                    _fields.Add(field.ToString());
                    return true;
                }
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
                else if (c == '"' && field.Length == 0)
                {
                    quoted = true;
                }
                else if (c == _delimiter)
                {
                    _fields.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
        }
    }
}
