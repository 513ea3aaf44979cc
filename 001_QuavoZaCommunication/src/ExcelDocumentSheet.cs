using System;

namespace QuavoZa.Communication {
	/// <summary>
	/// Use these objects together with ExcelXml.ToXml to create an Excel XML.
	/// </summary>
	[Obsolete("Deprecated, use QuavoZa.Utils.Excel.ExcelDocumentSheet instead")]
	public class ExcelDocumentSheet : ExcelSheetBase {
		string heading;
		string documentBody;
		public ExcelDocumentSheet() { }
		public ExcelDocumentSheet(string selectSheetCaption, string selectSheetKey, string selectHeading, string selectDocumentBody) {
			this.SheetCaption = selectSheetCaption;
			this.SheetKey = selectSheetKey;
			this.Heading = selectHeading;
			this.DocumentBody = selectDocumentBody;
		}

		/// <summary>
		/// The value of the heading ( theheading is written in a diffrent format then the body)
		/// </summary>
		public string Heading { get { return heading; } set { heading = value; } }
		/// <summary>
		/// The value of the document body.
		/// </summary>
		public string DocumentBody { get { return documentBody; } set { documentBody = value; } }

		public override SheetTypeEnum SheetType { get { return SheetTypeEnum.Document; } }
	}
}
