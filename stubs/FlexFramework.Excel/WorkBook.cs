// Stand-in for FlexFramework.Excel's WorkBook: an .xlsx read from its bytes by ExcelDataReader, each
// sheet by name as a list of rows, each row its cells up to the last filled one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace FlexFramework.Excel
{
    public class WorkBook
    {
        readonly Dictionary<string, List<List<Cell>>> sheets = new Dictionary<string, List<List<Cell>>>();

        public WorkBook(byte[] data)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            using var reader = ExcelReaderFactory.CreateReader(new MemoryStream(data));
            do
            {
                var rows = new List<List<Cell>>();
                while (reader.Read())
                {
                    var row = new List<Cell>();
                    for (int i = 0; i < reader.FieldCount; i++) row.Add(new Cell(reader.GetValue(i)));
                    while (row.Count > 0 && row[row.Count - 1].Value == null) row.RemoveAt(row.Count - 1);
                    rows.Add(row);
                }
                sheets[reader.Name] = rows;
            } while (reader.NextResult());
        }

        public List<List<Cell>> this[string name] => sheets[name];
    }

    public class Cell
    {
        public readonly object Value;

        public Cell(object value) { Value = value; }

        public T Convert<T>() => (T)System.Convert.ChangeType(Value, typeof(T), CultureInfo.InvariantCulture);
    }
}
