// Stand-in for ExcelDataReader.DataSet, which no registry serves: AsDataSet and its configuration, over IExcelDataReader.
using System;
using System.Data;

namespace ExcelDataReader
{
    public class ExcelDataSetConfiguration
    {
        /// <summary>
        /// The configuration of each worksheet's table; null reads it with the defaults.
        /// </summary>
        public Func<IExcelDataReader, ExcelDataTableConfiguration> ConfigureDataTable { get; set; }
    }

    public class ExcelDataTableConfiguration
    {
        /// <summary>
        /// The first row names the columns; otherwise they are named Column0, Column1, ...
        /// </summary>
        public bool UseHeaderRow { get; set; }
    }

    public static class ExcelDataReaderExtensions
    {
        /// <summary>
        /// One table per worksheet, named after it. Columns hold the cells' values as the reader gives them;
        /// empty rows at the end of a sheet are left out.
        /// </summary>
        public static DataSet AsDataSet(this IExcelDataReader self, ExcelDataSetConfiguration configuration = null)
        {
            var result = new DataSet();
            self.Reset();
            do
            {
                var tableConfiguration = configuration?.ConfigureDataTable?.Invoke(self) ?? new ExcelDataTableConfiguration();
                result.Tables.Add(AsDataTable(self, tableConfiguration));
            }
            while (self.NextResult());
            result.AcceptChanges();
            self.Reset();
            return result;
        }

        private static DataTable AsDataTable(IExcelDataReader self, ExcelDataTableConfiguration configuration)
        {
            var table = new DataTable { TableName = self.Name };
            var first = true;
            var emptyRows = 0;
            while (self.Read())
            {
                if (first)
                {
                    first = false;
                    for (var i = 0; i < self.FieldCount; i++)
                    {
                        var name = configuration.UseHeaderRow ? Convert.ToString(self.GetValue(i)) : null;
                        if (string.IsNullOrEmpty(name))
                        {
                            name = "Column" + i;
                        }
                        var unique = name;
                        for (var n = 1; table.Columns.Contains(unique); n++)
                        {
                            unique = name + "_" + n;
                        }
                        table.Columns.Add(unique, typeof(object));
                    }
                    if (configuration.UseHeaderRow)
                    {
                        continue;
                    }
                }

                var values = new object[table.Columns.Count];
                var empty = true;
                for (var i = 0; i < values.Length; i++)
                {
                    values[i] = self.GetValue(i);
                    empty &= values[i] == null;
                }
                if (empty)
                {
                    emptyRows++;
                    continue;
                }
                for (; emptyRows > 0; emptyRows--)
                {
                    table.Rows.Add(table.NewRow());
                }
                table.Rows.Add(values);
            }
            return table;
        }
    }
}
