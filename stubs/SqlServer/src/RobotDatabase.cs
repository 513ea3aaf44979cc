// Stand-in for SQL Server's tables, for the launcher's robot: a JSON file of tables, each a list of
// rows, each row an object of column to value (a JSON bool is bit, an integer int, a fraction
// float, a string nvarchar). It takes the robot's three statements, with @parameters:
// "select * from T where C=@p", "delete from T where C=@p" and
// "insert into T (columns) values (GETDATE() or @p, ...)". Every statement reads the file and
// every change writes it back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuavoZa.SqlServer
{
    /// <summary>
    /// An error as SQL Server numbers it, which the client gets as a SqlException.
    /// </summary>
    public class SqlError : Exception
    {
        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; private set; }
    }

    /// <summary>
    /// What a statement gives: the rows it selected under their columns and types (a select), or
    /// only the number of rows it changed.
    /// </summary>
    public class StatementResult
    {
        public List<KeyValuePair<string, JTokenType>> Columns { get; set; }
        public List<JToken[]> Rows { get; set; }
        public int Count { get; set; }
    }

    public class RobotDatabase
    {
        private static readonly Regex SELECT_OR_DELETE = new Regex(@"^\s*(select\s+\*|delete)\s+from\s+(\w+)\s+where\s+(\w+)\s*=\s*@(\w+)\s*$", RegexOptions.IgnoreCase);
        private static readonly Regex INSERT = new Regex(@"^\s*insert\s+into\s+(\w+)\s*\(([^)]*)\)\s*values\s*\((.*)\)\s*$", RegexOptions.IgnoreCase);
        private static readonly object fileLock = new object();
        private readonly string dataFile;

        public RobotDatabase(string dataFile)
        {
            this.dataFile = dataFile;
        }

        /// <summary>
        /// Runs one statement with its parameters, named without their @.
        /// </summary>
        public StatementResult Execute(string statement, IDictionary<string, object> parameters)
        {
            lock (fileLock)
            {
                // Text that looks like a date stays text, as the data file's types say.
                var tables = (JObject)JToken.ReadFrom(new JsonTextReader(new StringReader(File.ReadAllText(dataFile))) { DateParseHandling = DateParseHandling.None });
                var match = SELECT_OR_DELETE.Match(statement);
                if (match.Success)
                {
                    var rows = Table(tables, match.Groups[2].Value);
                    var column = Column(rows, match.Groups[3].Value);
                    var value = Parameter(parameters, match.Groups[4].Value);
                    // As with SQL Server's default collation, text compares without case, and NULL equals nothing.
                    var found = rows.Children<JObject>().Where(row => value != null && row[column] is JValue cell && cell.Value != null
                        && string.Equals(Convert.ToString(cell.Value, CultureInfo.InvariantCulture), Convert.ToString(value, CultureInfo.InvariantCulture), StringComparison.OrdinalIgnoreCase)).ToList();
                    if (match.Groups[1].Value.StartsWith("select", StringComparison.OrdinalIgnoreCase))
                    {
                        var columns = Columns(rows).Select(name => new KeyValuePair<string, JTokenType>(name, ColumnType(rows, name))).ToList();
                        return new StatementResult { Columns = columns, Rows = found.Select(row => columns.Select(x => row[x.Key]).ToArray()).ToList(), Count = found.Count };
                    }
                    found.ForEach(row => row.Remove());
                    File.WriteAllText(dataFile, tables.ToString());
                    return new StatementResult { Count = found.Count };
                }
                match = INSERT.Match(statement);
                if (match.Success)
                {
                    var rows = Table(tables, match.Groups[1].Value);
                    var names = match.Groups[2].Value.Split(',').Select(x => Column(rows, x.Trim())).ToArray();
                    var values = match.Groups[3].Value.Split(',').Select(x => x.Trim()).ToArray();
                    if (names.Length != values.Length)
                    {
                        throw new SqlError(110, "There are fewer columns in the INSERT statement than values specified in the VALUES clause.");
                    }
                    var row = new JObject();
                    foreach (var name in Columns(rows))
                    {
                        row[name] = JValue.CreateNull();
                    }
                    for (int i = 0; i < names.Length; i++)
                    {
                        row[names[i]] = values[i].Equals("GETDATE()", StringComparison.OrdinalIgnoreCase) ? new JValue(DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fff", CultureInfo.InvariantCulture))
                            : values[i].StartsWith("@") ? new JValue(Parameter(parameters, values[i].Substring(1)))
                            : throw new SqlError(102, "The stand-in takes only GETDATE() and parameters as values, not '" + values[i] + "'.");
                    }
                    rows.Add(row);
                    File.WriteAllText(dataFile, tables.ToString());
                    return new StatementResult { Count = 1 };
                }
                throw new SqlError(102, "The stand-in takes only the robot's select, delete and insert statements: '" + statement + "'.");
            }
        }

        private static JArray Table(JObject tables, string name)
        {
            var table = tables.Properties().FirstOrDefault(x => x.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (table == null)
            {
                throw new SqlError(208, "Invalid object name '" + name + "'.");
            }
            return (JArray)table.Value;
        }

        /// <summary>
        /// A table's columns are those its rows name; a table with no rows takes any column.
        /// </summary>
        private static IEnumerable<string> Columns(JArray rows)
        {
            return rows.Children<JObject>().SelectMany(row => row.Properties()).Select(x => x.Name).Distinct();
        }

        private static string Column(JArray rows, string name)
        {
            var column = rows.Count == 0 ? name : Columns(rows).FirstOrDefault(x => x.Equals(name, StringComparison.OrdinalIgnoreCase));
            if (column == null)
            {
                throw new SqlError(207, "Invalid column name '" + name + "'.");
            }
            return column;
        }

        /// <summary>
        /// The type of a column's first value that is not null: Boolean, Integer, Float, else String.
        /// </summary>
        private static JTokenType ColumnType(JArray rows, string column)
        {
            var type = rows.Children<JObject>().Select(row => row[column]?.Type ?? JTokenType.Null).FirstOrDefault(x => x != JTokenType.Null);
            return type == JTokenType.Boolean || type == JTokenType.Integer || type == JTokenType.Float ? type : JTokenType.String;
        }

        private static object Parameter(IDictionary<string, object> parameters, string name)
        {
            object value;
            if (!parameters.TryGetValue(name, out value))
            {
                throw new SqlError(137, "Must declare the scalar variable \"@" + name + "\".");
            }
            return value;
        }
    }
}
