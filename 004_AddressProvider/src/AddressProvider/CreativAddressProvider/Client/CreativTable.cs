/*
 * Converts a raw service response into a name/value table. The state is copied, and each response
 * row becomes a CreativRow. That row holds one cell for each column it has a value for, plus the
 * XML of a one-row copy of the response. SerializeCallback produces that XML with
 * DataContractSerializer.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using web.selvenix.com.creativDataWebService;

namespace AddressProvider.CreativAddressProvider.Client
{
    public class CreativTable
    {
        /// <summary>
        /// Empty table whose state has the default Code 0, which equals CreativState.Ok.
        /// </summary>
        public CreativTable()
        {
            State = new CreativState();
            Rows = new List<CreativRow>();
        }

        public CreativTable(CreativDataResponse response)
        {
            State = new CreativState()
            {
                Code = response.State.Code,
                Text = response.State.Text
            };
            Rows = new List<CreativRow>();

            // Without a table, rows or columns, the result keeps only the state and has no rows.
            if (response.Table != null && response.Table.Rows != null && response.Table.Columns != null)
            {
                // This copy shares the state, name and columns but not the rows, so each
                // serialization below carries exactly one row.
                var serializableResponse = new CreativDataResponse
                {
                    State = response.State,
                    Table = new web.selvenix.com.creativDataWebService.CreativTable
                    {
                        Name = response.Table.Name,
                        Columns = response.Table.Columns
                    }
                };
                foreach (var row in response.Table.Rows)
                {
                    int count = 0;
                    // The same copy is reused for every row; Rows is overwritten before
                    // serializing, so each XElement captures only the current row.
                    serializableResponse.Table.Rows = new web.selvenix.com.creativDataWebService.CreativRow[] { row };
                    var creativRow = new CreativRow { Cells = new List<CreativCell>(), OrginalResponse = SerializeCallback(serializableResponse) };
                    Rows.Add(creativRow);
                    foreach (var column in response.Table.Columns)
                    {
                        // Cells are matched to columns by position. ElementAtOrDefault gives null
                        // past the end, so with 3 columns and 2 cells only the first two columns
                        // produce cells. Cells beyond the column count are never read.
                        var cell = row.Cells.ElementAtOrDefault(count++);
                        if (cell != null)
                        {
                            creativRow.Cells.Add(new CreativCell
                            {
                                Name = column.Name,
                                Value = cell.Value
                            });
                        }
                    }
                }
            }
        }

        private static XElement SerializeCallback(web.selvenix.com.creativDataWebService.CreativDataResponse response)
        {
            using (var ms = new MemoryStream())
            {
                var ser = new DataContractSerializer(typeof(web.selvenix.com.creativDataWebService.CreativDataResponse));
                var enc = new UTF8Encoding();

                ser.WriteObject(ms, response);
                // Rewind so the reader starts at the written XML; otherwise ReadToEnd would return
                // an empty string.
                ms.Position = 0;

                return XElement.Parse(new StreamReader(ms, enc).ReadToEnd());
            }
        }

        public CreativState State { get; set; }
        public List<CreativRow> Rows { get; set; }
    }
}
