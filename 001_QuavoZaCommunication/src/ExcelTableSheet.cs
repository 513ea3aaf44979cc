using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;

namespace QuavoZa.Communication {
	/// <summary>
	/// Use these objects together with ExcelXml.ToXml to create an Excel XML.
	/// </summary>
	[Obsolete("Deprecated, use QuavoZa.Utils.Excel.ExcelTableSheet instead")]
	public class ExcelTableSheet : ExcelSheetBase {
		string[] columnKeys;
		string[] columnCaptions;
		string[] columnComments;
		Color[] columnBackColors;
		List<string[]> rowData;

		public ExcelTableSheet() { }
		/// <summary>
		/// The column names become keys and the column captions become captions. Missing comments
		/// default to empty and missing colours to White, so all four arrays match the column
		/// count.
		/// </summary>
		public ExcelTableSheet(string selectSheetCaption, string selectSheetKey, string selectMetaData, DataTable selectDataTable, string[] selectComments, Color[] selectColumnBackColors) {
			columnKeys = new string[selectDataTable.Columns.Count];
			columnCaptions = new string[selectDataTable.Columns.Count];
			columnComments = new string[selectDataTable.Columns.Count];
			columnBackColors = new Color[selectDataTable.Columns.Count];

			for (int i = 0; i < selectDataTable.Columns.Count; i++) {
				columnKeys[i] = selectDataTable.Columns[i].ColumnName;
				columnCaptions[i] = selectDataTable.Columns[i].Caption;
				if (selectComments != null && selectComments.Length > i) {
					columnComments[i] = selectComments[i];
				} else {
					columnComments[i] = String.Empty;
				}
				if (selectColumnBackColors != null && selectColumnBackColors.Length > i) {
					columnBackColors[i] = selectColumnBackColors[i];
				} else {
					columnBackColors[i] = Color.White;
				}
			}

			List<string[]> rData = new List<string[]>();
			foreach (DataRow r in selectDataTable.Rows) {
				List<string> tmp = new List<string>();
				foreach (object val in r.ItemArray) {
					// DBNull gives an empty string. A null item would throw here.
					tmp.Add(val.ToString());
				}
				rData.Add(tmp.ToArray());
			}
			rowData = rData;

			this.MetaData = selectMetaData;
			this.SheetCaption = selectSheetCaption;
			this.SheetKey = selectSheetKey;
		}

		/// <summary>
		/// Keys of the columns. !Must be set!
		/// </summary>
		public string[] ColumnKeys { get { return columnKeys; } set { columnKeys = value; } }
		/// <summary>
		/// Captions of the columns. !Must be set!
		/// </summary>
		public string[] ColumnCaptions { get { return columnCaptions; } set { columnCaptions = value; } }
		/// <summary>
		/// Comments of the columns.
		/// </summary>
		public string[] ColumnComments { get { return columnComments; } set { columnComments = value; } }
		/// <summary>
		/// The colors these columns shal have. !Must be set!
		/// </summary>
		public Color[] ColumnBackColors { get { return columnBackColors; } set { columnBackColors = value; } }
		/// <summary>
		/// The actual data to eneter into cells, so row data must be arranged in a column format. !Must be set!
		/// </summary>
		public List<string[]> RowData { get { return rowData; } set { rowData = value; } }
		public override SheetTypeEnum SheetType { get { return SheetTypeEnum.Table; } }
	}
}
