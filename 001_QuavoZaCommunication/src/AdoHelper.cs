/*
 * Static helpers for ADO.NET DataTables that sort rows, copy a table's schema and rows, fold
 * schema and cell values into a long hash, and test two tables for equality. GetSortedTable and
 * CopyData both build their result with CopyColumns and then re-add values through ItemArray, so
 * every copied row starts in the Added state. Equals checks the tables' shape first and then
 * compares cells through CompareUltra.Equals, which calls back here when a cell holds a DataTable.
 */
using System;
using System.Data;
using System.Linq;
using System.Collections.Generic;

namespace QuavoZa.Communication
{
    static public class AdoHelper
    {
        #region SortTable
        [Obsolete]
        public static void SortTable(DataTable selectTable, string selectSortString)
        {
            // An empty filter with a sort expression returns the current rows in sorted order.
            // Their values are captured before Clear because clearing detaches these rows.
            DataRow[] myRows = selectTable.Select("", selectSortString);

            object[] myValues = new object[myRows.Length];
            for (int i = 0; i < myValues.Length; i++)
            {
                myValues[i] = myRows[i].ItemArray;
            }

            // The rows re-added below are new rows, so earlier row states and original versions do
            // not survive the sort.
            selectTable.Rows.Clear();

            foreach (object[] val in myValues)
            {
                selectTable.Rows.Add(val);
            }
        }

        [Obsolete]
        public static DataTable GetSortedTable(DataTable selectTable, string selectSortString)
        {
            DataTable myRet = CopyColumns(selectTable);

            foreach (DataRow row in selectTable.Select("", selectSortString))
            {
                myRet.Rows.Add(row.ItemArray);
            }

            return myRet;
        }
        #endregion SortTable

        #region FirstColumnToIntArray
        [Obsolete]
        public static int[] FirstColumnToIntArray(DataTable table)
        {
            // The unboxing cast needs the first column to hold boxed int values; a DBNull or any
            // other type there throws InvalidCastException.
            return (from DataRow myRow in table.Select() select (int)myRow[0]).ToArray();
        }
        #endregion FirstColumnToIntArray

        #region CopyColumns
        /// <summary>
        /// Only the name, caption and data type are copied, so settings such as nullability,
        /// defaults or expressions start at their defaults. Key columns are matched by reference
        /// against the source key and rebuilt in table column order: a key declared as (B, A) on
        /// columns A, B comes back as (A, B).
        /// </summary>
        public static DataTable CopyColumns(DataTable selectDataTable)
        {
            List<DataColumn> myPrimaryKeys = new List<DataColumn>();
            DataTable myRetVal = new DataTable(selectDataTable.TableName);
            foreach (DataColumn myColumn in selectDataTable.Columns)
            {
                DataColumn myNewDataColumn = new DataColumn();

                myNewDataColumn.ColumnName = myColumn.ColumnName;
                myNewDataColumn.Caption = myColumn.Caption;
                myNewDataColumn.DataType = myColumn.DataType;
                myRetVal.Columns.Add(myNewDataColumn);

                if (Array.Exists(selectDataTable.PrimaryKey, i => i == myColumn))
                {
                    myPrimaryKeys.Add(myNewDataColumn);
                }
            }

            myRetVal.PrimaryKey = myPrimaryKeys.ToArray();
            return myRetVal;
        }
        #endregion CopyColumns

        #region CopyData
        public static DataTable CopyData(DataTable selectDataTable)
        {
            // Select() with no arguments returns only current rows, so deleted rows are left out
            // of the copy.
            return CopyData(selectDataTable, selectDataTable.Select());
        }

        public static DataTable CopyData(DataTable selectDataTable, DataRow[] selectDataRows)
        {
            DataTable myRet = CopyColumns(selectDataTable);

            foreach (DataRow row in selectDataRows)
            {
                // ItemArray carries values by position, so the rows passed in must match the
                // source's column count and order.
                myRet.Rows.Add(row.ItemArray);
            }

            return myRet;
        }
        #endregion CopyData

        #region hash
        /// <summary>
        /// A running weight counts cells across all columns, so each cell's position matters. With
        /// 2 columns and 3 rows, column one's cells get weights 1 to 3 and column two's get 4 to 6,
        /// and each column's name and caption are XORed in at the weight reached then (1, then 4).
        /// </summary>
        public static long GetTableContentHashCode(DataTable selectDataTable)
        {
            // Both factors are int, so the product is computed in int arithmetic before it widens
            // to long.
            long myHash = selectDataTable.Rows.Count * selectDataTable.TableName.GetHashCode();
            long myInt = 1;

            foreach (DataColumn myColumn in selectDataTable.Columns)
            {
                myHash = myHash ^ (myColumn.ColumnName + myColumn.Caption).GetHashCode() * myInt;

                foreach (DataRow myRow in selectDataTable.Rows)
                {
                    if (myRow.RowState != DataRowState.Deleted)
                    {
                        myHash = myHash + myRow[myColumn].GetHashCode() * myInt;
                    }
                    else
                    {
                        // A deleted row has no current values, so its weight is hashed in its
                        // place and the counter sequence stays intact.
                        myHash = myHash + myInt.ToString().GetHashCode();
                    }
                    myInt++;
                }
            }

            return myHash;
        }
        #endregion hash

        #region equals
        /// <summary>
        /// Checks run cheapest first: counts, then each column matched by name with equal caption
        /// and type, then row states, then every cell. Columns may appear in any order, but rows
        /// are paired by position, so the same rows in another order compare unequal.
        /// </summary>
        public static bool Equals(DataTable dataTable1, DataTable dataTable2)
        {
            if (dataTable1.Rows.Count != dataTable2.Rows.Count)
            {
                return false;
            }

            if (dataTable1.Columns.Count != dataTable2.Columns.Count)
            {
                return false;
            }

            foreach (DataColumn column1 in dataTable1.Columns)
            {
                if (!dataTable2.Columns.Contains(column1.ColumnName))
                {
                    return false;
                }

                DataColumn column2 = dataTable2.Columns[column1.ColumnName];

                if (column2.Caption != column1.Caption)
                {
                    return false;
                }

                if (column2.DataType != column1.DataType)
                {
                    return false;
                }
            }
            
            for (int i = 0; i < dataTable1.Rows.Count; i++)
            {
                if (dataTable1.Rows[i].RowState != dataTable2.Rows[i].RowState)
                {
                    return false;
                }
            }

            foreach (DataColumn column1 in dataTable1.Columns)
            {
                // This lookup cannot miss, because the name check above has already returned false
                // for any column absent from the second table.
                DataColumn column2 = dataTable2.Columns[column1.ColumnName];

                int index = 0;
                foreach (DataRow row1 in dataTable1.Rows)
                {
                    if (row1.RowState == DataRowState.Deleted) // ha törölve van, akkor az Original értéket kell nézni, mert a currentben null van
                    {
                        // The row states were already found equal by index, so the paired row is
                        // deleted too and also has an original version.
                        if (!CompareUltra.Equals(row1[column1, DataRowVersion.Original], dataTable2.Rows[index][column2, DataRowVersion.Original]))
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (!CompareUltra.Equals(row1[column1], dataTable2.Rows[index][column2]))
                        {
                            return false;
                        }
                    }
                    index++;
                }
            }
            return true;
        }
        #endregion equals
    }

}
