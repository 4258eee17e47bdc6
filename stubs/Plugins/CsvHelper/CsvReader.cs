// Stands in for the CSV reader the game's tables call as CsvHelper.CsvReader (a record-at-a-time
// reader over the whole text): comma-separated fields, double-quoted fields may hold commas, line
// ends and doubled quotes; CRLF or LF line ends; empty lines are skipped; unquoted fields are trimmed.
using System.Collections.Generic;
using System.Text;

namespace CsvHelper
{
	public class CsvReader
	{
		readonly string text;
		int pos;

		/// <summary>The fields of the current record.</summary>
		public string[] Fields { get; private set; }
		public int FieldCount { get { return Fields == null ? 0 : Fields.Length; } }

		public CsvReader(string csvText) { text = csvText ?? ""; }

		public string[] CloneFields() { return (string[])Fields.Clone(); }

		/// <summary>Moves to the next non-empty record; false at the end of the text.</summary>
		public bool ReadNextRecord()
		{
			while (pos < text.Length && (text[pos] == '\r' || text[pos] == '\n')) pos++;
			if (pos >= text.Length) return false;
			List<string> fields = new List<string>();
			StringBuilder field = new StringBuilder();
			bool quoted = false, wasQuoted = false;
			for (; pos < text.Length; pos++)
			{
				char c = text[pos];
				if (quoted)
				{
					if (c != '"') field.Append(c);
					else if (pos + 1 < text.Length && text[pos + 1] == '"') field.Append(text[++pos]);
					else quoted = false;
				}
				else if (c == '"') quoted = wasQuoted = true;
				else if (c == ',' || c == '\r' || c == '\n')
				{
					fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
					field.Length = 0;
					wasQuoted = false;
					if (c != ',') break;
				}
				else field.Append(c);
			}
			if (pos >= text.Length) fields.Add(wasQuoted ? field.ToString() : field.ToString().Trim());
			Fields = fields.ToArray();
			return true;
		}
	}
}
