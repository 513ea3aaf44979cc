using System;

namespace QuavoZa.Communication {
	/// <summary>
	/// Base class for generic storage used in the method ExcelXml.ToXml to create excel xml based on these objects
	/// </summary>
	[Obsolete("Deprecated, use QuavoZa.Utils.Excel.ExcelSheetBase instead")]
	public abstract class ExcelSheetBase {
		string sheetKey;
		string sheetCaption;
		string metaData;

		/// <summary>
		/// Key of the sheet. !Must be unique!
		/// </summary>
		public string SheetKey { get { return sheetKey; } set { sheetKey = value; } }

		/// <summary>
		/// Caption for the vlaue in the SheetKey property in The Excel Sheet Tab.
		/// </summary>
		public string SheetCaption { get { return sheetCaption; } set { sheetCaption = value; } }

		/// <summary>
		/// Differentiate between different sheetsa and set prosessing level while loading excel files
		/// </summary>
		public abstract SheetTypeEnum SheetType { get; }

		/// <summary>
		/// Set or get description or other MetaData you would like to add to the spreadsheet
		/// </summary>
		public string MetaData { get { return metaData; } set { metaData = value; } }

		/// <summary>
		/// Wrapper for creating instances of the inehrented types.
		/// </summary>
		/// <param name="selectType">The type of instance to return.</param>
		/// <returns>Returns an instance of prespecified type.</returns>
		public static ExcelSheetBase GetInstance(SheetTypeEnum selectType) {
			// Only Table and Document are supported. Any other value throws ArgumentException.
			switch (selectType) {
				case SheetTypeEnum.Table:
					return new ExcelTableSheet();
				case SheetTypeEnum.Document:
					return new ExcelDocumentSheet();
				default:
					throw new ArgumentException();
			} 
		}
	}
}
