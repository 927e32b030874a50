// Stand-in for NDbfReader: a small dBASE (.dbf) reader with the members the transfers call.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Text;

namespace NDbfReader
{
  /// <summary>A dBASE table opened from a file: header, field descriptors and the records that are not deleted.</summary>
  public sealed class Table : IDisposable
  {
    private readonly Stream stream;
    private readonly List<(byte[] Name, char Type, int Length, int Decimals)> columns = new List<(byte[], char, int, int)>();
    private int recordCount;
    private int headerLength;
    private int recordLength;

    private Table(Stream stream)
    {
      this.stream = stream;
      ReadHeader();
    }

    public static Table Open(string path)
    {
      return new Table(File.OpenRead(path));
    }

    public void Dispose()
    {
      stream.Dispose();
    }

    /// <summary>Reads all records into a DataTable: field names and character fields in the given encoding, numbers as decimals, dates and logicals typed.</summary>
    public DataTable AsDataTable(Encoding encoding)
    {
      var table = new DataTable();
      foreach (var column in columns)
        table.Columns.Add(encoding.GetString(column.Name).TrimEnd('\0', ' '), GetColumnType(column.Type));

      var record = new byte[recordLength];
      stream.Position = headerLength;
      for (int i = 0; i < recordCount; i++)
      {
        if (stream.Read(record, 0, recordLength) < recordLength)
          break;
        if (record[0] == (byte)'*')
          continue;

        DataRow row = table.NewRow();
        int offset = 1;
        for (int c = 0; c < columns.Count; c++)
        {
          var column = columns[c];
          string text = encoding.GetString(record, offset, column.Length);
          offset += column.Length;
          row[c] = ParseValue(column.Type, text);
        }
        table.Rows.Add(row);
      }
      return table;
    }

    private void ReadHeader()
    {
      var reader = new BinaryReader(stream, Encoding.ASCII, true);
      reader.ReadByte(); // Version
      reader.ReadBytes(3); // Datum der letzten Änderung
      recordCount = reader.ReadInt32();
      headerLength = reader.ReadInt16();
      recordLength = reader.ReadInt16();
      reader.ReadBytes(20);

      while (true)
      {
        byte[] descriptor = reader.ReadBytes(32);
        if (descriptor.Length == 0 || descriptor[0] == 0x0D)
          break;
        int nameLength = Array.IndexOf(descriptor, (byte)0, 0, 11);
        byte[] name = new byte[nameLength < 0 ? 11 : nameLength];
        Array.Copy(descriptor, name, name.Length);
        columns.Add((name, (char)descriptor[11], descriptor[16], descriptor[17]));
      }
    }

    /// <summary>
    /// Only N, F, D and L get their own type in this stub. Every other field type, the binary
    /// integer type 'I' included, becomes a string of its raw bytes decoded in the given encoding,
    /// whereas NDbfReader reads 'I' fields as Int32 values.
    /// </summary>
    private static Type GetColumnType(char type)
    {
      switch (type)
      {
        case 'N':
        case 'F':
          return typeof(decimal);
        case 'D':
          return typeof(DateTime);
        case 'L':
          return typeof(bool);
        default:
          return typeof(string);
      }
    }

    private static object ParseValue(char type, string text)
    {
      string trimmed = text.Trim();
      switch (type)
      {
        case 'N':
        case 'F':
          return decimal.TryParse(trimmed, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) ? (object)number : DBNull.Value;
        case 'D':
          return DateTime.TryParseExact(trimmed, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? (object)date : DBNull.Value;
        case 'L':
          if (trimmed.Length == 0 || trimmed == "?")
            return DBNull.Value;
          return "TtYyJj".IndexOf(trimmed[0]) >= 0;
        default:
          string value = text.TrimEnd(' ', '\0');
          return value.Length == 0 ? DBNull.Value : (object)value;
      }
    }
  }
}
