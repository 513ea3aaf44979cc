/*
 * Converts between SpreadsheetML text and sheet objects in both directions. ToXml writes the
 * workbook header, a shared Styles block and one Worksheet per sheet, then hands each sheet to
 * TableToXml or DocumentToXml by its SheetType. ToSheets reads the Type attribute back from every
 * Worksheet and sends it to XmlToTable or XmlToDocument. Both sides share two conventions: a fixed
 * row layout (blank rows before the content, then caption and hidden key rows for tables) and
 * per-column style IDs made by joining the sheet index and the column index. The readers depend on
 * the writers keeping both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Xml;

namespace QuavoZa.Communication {
	/// <summary>
	/// Helper functions and classes to create Excel XML Spreadsheet files
	/// (readable by Excel 2002 and above) by building up a XML file. The
	/// collections of Cells you must pass in expects a row-by-row(outer) order.
	/// </summary>
	[Obsolete("Deprecated, use QuavoZa.Utils.Excel.ExcelXml instead")]
	public static class ExcelXml {
		#region Create objects from Excel Xml
		/// <summary>
		/// Transforms a Excel XML into an array of objects inheriting from ExcelSheetBase.
		/// </summary>
		/// <param name="selectExcelXml">The Excel XML you want to create the collection of ExcelSheetBase from.</param>
		/// <param name="sheets">When done you'll find an array of objects inheriting from ExcelSheetBase based on the Excel XML passed in.</param>
		/// <param name="author">When done you'll find the value of the Author element in your Excel XML document.</param>
		public static void ToSheets(string selectExcelXml, out ExcelSheetBase[] sheets, out string author) {
			// Both outputs start as null, so a null or empty input returns null sheets and a null
			// author rather than empty values.
			sheets = null;
			author = null;

			if (!String.IsNullOrEmpty(selectExcelXml)) {
				List<ExcelSheetBase> sheetList = new List<ExcelSheetBase>();
				XmlDocument inDoc = XML.LoadDocument(selectExcelXml);
				XmlNamespaceManager nsmgr = new XmlNamespaceManager(inDoc.NameTable);
				// These prefixes let the XPath queries below address namespaced elements; ss is
				// the same URI as the workbook's default namespace written by AddXmlHeader.
				nsmgr.AddNamespace("o", "urn:schemas-microsoft-com:office:office");
				nsmgr.AddNamespace("x", "urn:schemas-microsoft-com:office:excel");
				nsmgr.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");

				XmlElement rootNode = inDoc.DocumentElement;

				// Falls back to an empty string when there is no Author element, for example when
				// AddXmlHeader was given an empty author.
				author = GetXmlNodeInnerTextByName(rootNode, "/ss:Workbook/o:DocumentProperties/o:Author", nsmgr, String.Empty);

				XmlNodeList worksheets = rootNode.SelectNodes("/ss:Workbook/ss:Worksheet", nsmgr);
				foreach (XmlNode worksheet in worksheets) {
					// Type holds the SheetTypeEnum name written by ToXml; Enum.Parse throws
					// ArgumentException when the attribute is missing (empty string) or is not a
					// member name.
					SheetTypeEnum type = (SheetTypeEnum) Enum.Parse(typeof(SheetTypeEnum), XML.GetAttributeValue(worksheet, "Type", String.Empty));
					switch (type) {
						case SheetTypeEnum.Table:
							// The workbook's Style nodes are passed in so that XmlToTable can
							// recover column colours from style IDs.
							XmlToTable(sheetList, worksheet, nsmgr, rootNode.SelectNodes("/ss:Workbook/ss:Styles/ss:Style",nsmgr));
							break;
						case SheetTypeEnum.Document:
							XmlToDocument(sheetList, worksheet, nsmgr);
							break;
					}
				}

				sheets = sheetList.ToArray();
			}
		}
		
		#region Private
		/// <summary>
		/// Expects the layout from DocumentToXml: a blank row, the heading row, a blank row, then
		/// one row per body line.
		/// </summary>
		static void XmlToDocument(List<ExcelSheetBase> sheetList, XmlNode worksheet, XmlNamespaceManager nsmgr) {
			ExcelDocumentSheet eds = new ExcelDocumentSheet();
			StringBuilder heading = new StringBuilder();
			
			// With all rows present, list position 1 is the heading row. If the first stored row
			// carries ss:Index="2", the blank row before it was left out, so the heading is at
			// position 0.
			int startRow = 1;
			eds.SheetCaption = XML.GetAttributeValue(worksheet, "ss:Name", String.Empty);
			eds.SheetKey = XML.GetAttributeValue(worksheet, "Key", String.Empty);
			eds.MetaData = GetXmlNodeInnerTextByName(worksheet, "ss:MetaData", nsmgr, String.Empty);

			XmlNodeList rows = worksheet.SelectNodes("ss:Table/ss:Row", nsmgr);
			if (!String.IsNullOrEmpty(XML.GetAttributeValue(rows.Item(0), "ss:Index", String.Empty)) && XML.GetAttributeValue(rows.Item(0), "ss:Index", String.Empty) == "2")
				startRow = 0;

			for (int r = startRow; r < rows.Count; r++) {
				XmlNode row = rows.Item(r);
				// Skips the blank separator after the heading, except where that position holds a
				// row with ss:Index="4". In that case blank row 3 was left out and the row already
				// belongs to the body.
				if ((r == startRow + 1 && !String.IsNullOrEmpty(XML.GetAttributeValue(row, "ss:Index", String.Empty)) && XML.GetAttributeValue(row, "ss:Index", String.Empty) == "4") || r != startRow + 1) {
					foreach (XmlNode cell in row) {
						// In the heading row, only a cell carrying a StyleID counts as the
						// heading. DocumentToXml gives it the DocumentHeading style, and any other
						// cells go to the body.
						if (r == startRow && !String.IsNullOrEmpty(XML.GetAttributeValue(cell, "ss:StyleID", String.Empty))) {
							eds.Heading = GetXmlNodeInnerTextByName(cell, "ss:Data", nsmgr, String.Empty);
						} else {
							// Despite its name, this builder collects the body. Each cell gives
							// one line, and a cell without Data adds an empty line.
							heading.AppendLine(GetXmlNodeInnerTextByName(cell, "ss:Data", nsmgr, String.Empty));
						}
					}
				}
			}

			eds.DocumentBody = heading.ToString();
			sheetList.Add(eds);
		}

		/// <summary>
		/// Expects TableToXml's layout: two blank rows, a caption row, a hidden key row, then data
		/// rows. Column elements are not Row nodes, so they are not in this list.
		/// </summary>
		static void XmlToTable(List<ExcelSheetBase> sheetList, XmlNode worksheet, XmlNamespaceManager nsmgr, XmlNodeList styles) {
			List<string[]> data = new List<string[]>();
			List<string> cellString = new List<string>();
			List<string> rowComments = new List<string>();
			List<string> rowCaptions = new List<string>();
			List<string> rowKeys = new List<string>();
			ExcelTableSheet est = new ExcelTableSheet();

			int startRow = 2;//non zero index
			int cellNum = 0;
			int tmpVal = -1;

			est.SheetCaption = XML.GetAttributeValue(worksheet, "ss:Name", String.Empty);
			est.SheetKey = XML.GetAttributeValue(worksheet, "Key", String.Empty);
			est.MetaData = GetXmlNodeInnerTextByName(worksheet, "ss:MetaData", nsmgr, String.Empty);

			XmlNodeList rows = worksheet.SelectNodes("ss:Table/ss:Row", nsmgr);
			//find where the content of the XML file begins
			for (int h = 0; h < startRow; h++) {
				// A row with ss:Index="3" among the first two marks the caption row when blank
				// rows were left out. For example, if list position 0 has Index 3, startRow
				// becomes 0 and the loop stops.
				if (!String.IsNullOrEmpty(XML.GetAttributeValue(rows.Item(h), "ss:Index", String.Empty)) && XML.GetAttributeValue(rows.Item(h), "ss:Index", String.Empty) == "3") {
					startRow = h; //now its a zero index
				}
			}

			for (int i = startRow; i < rows.Count; i++) {
				cellNum = 0;
				foreach (XmlNode cell in rows.Item(i)) {
					// Caption cells are recognised by their StyleID, which TableToXml always
					// writes on them.
					if (i == startRow && !String.IsNullOrEmpty(XML.GetAttributeValue(cell, "ss:StyleID", String.Empty))) {
						rowComments.Add(GetXmlNodeInnerTextByName(cell, "ss:Comment/ss:Data", nsmgr, String.Empty));
						rowCaptions.Add(GetXmlNodeInnerTextByName(cell, "ss:Data", nsmgr, String.Empty));

					} else if (i == startRow + 1 && XML.GetAttributeValue(rows.Item(i), "ss:Hidden", String.Empty) == "1") {
						// Keys are read only when the row right after the captions carries
						// ss:Hidden="1", as TableToXml writes it.
						rowKeys.Add(GetXmlNodeInnerTextByName(cell, "ss:Data", nsmgr, String.Empty));

					} else {
						// A cell's ss:Index is its 1-based column and skips over empty columns.
						// Example: after a cell in column 1 (cellNum becomes 1), a cell with Index
						// 4 adds two empty strings, so its value lands at array position 3.
						if (!String.IsNullOrEmpty(XML.GetAttributeValue(cell, "ss:Index", String.Empty)) && Int32.TryParse(XML.GetAttributeValue(cell, "ss:Index", "-1"), out tmpVal) && tmpVal != -1 && tmpVal != cellNum) {
							for (; cellNum < (tmpVal - 1); cellNum++) {
								cellString.Add(String.Empty);
							}
						}
						cellString.Add(GetXmlNodeInnerTextByName(cell, "ss:Data", nsmgr, String.Empty));
					}
					cellNum++;
				}
				if (i == startRow) {
					est.ColumnComments = rowComments.ToArray();
					est.ColumnCaptions = rowCaptions.ToArray();
				} else if (i == startRow + 1) {
					// TableToXml writes no cell for an empty key, so short key lists are filled
					// from the caption at the same position. Example: 3 captions and 1 key give
					// [key0, caption1, caption2].
					while (rowKeys.Count < rowCaptions.Count)
						rowKeys.Add(rowCaptions[rowKeys.Count]);
					est.ColumnKeys = rowKeys.ToArray();
				} else {
					// Each data row becomes its own array, and rows may differ in length.
					data.Add(cellString.ToArray());
					cellString = new List<string>();
				}
			}

			est.RowData = data;
			if (styles != null) {
				// One colour per caption comment, which is one per styled caption cell. Columns
				// without a matching style stay white.
				est.ColumnBackColors = new Color[est.ColumnComments.GetLength(0)];
				for (int l = 0; l < est.ColumnBackColors.Length; l++) {
					est.ColumnBackColors[l] = Color.White;
					for (int j = 0; j < styles.Count; j++) {
						// Rebuilds the ID written by AddXmlStyles: sheet index followed by column
						// index, e.g. "02" for sheet 0, column 2. sheetList.Count is this
						// worksheet's position when every earlier worksheet was parsed into the
						// list. Setting j to styles.Count ends the search at the first match.
						if (XML.GetAttributeValue(styles.Item(j), "ss:ID", String.Empty) == (sheetList.Count).ToString() + l.ToString()) {
							// Reads the Interior colour attribute, e.g. "#FF8000", and falls back
							// to "White" when it is missing.
							est.ColumnBackColors[l] = ColorTranslator.FromHtml(GetXmlNodeInnerTextByName(styles.Item(j), "ss:Interior/@ss:Color", nsmgr, "White", false));
							j = styles.Count;
						}
					}
				}
			}
			sheetList.Add(est);
		}

		/// <summary>
		/// Selects a node by xpath and returns its decoded inner text. If no text is found null is returned.
		/// </summary>
		/// <param name="selectNode">The node you wish to look at.</param>
		/// <param name="xpath">The xpath of the node you wish to have the value from.</param>
		/// <param name="nsmgr">The namespace manager used to resolve the xpath.</param>
		/// <returns>Either the inner text of the node or null</returns>
		static string GetXmlNodeInnerTextByName(XmlNode selectNode, string xpath, XmlNamespaceManager nsmgr) {
			// Same lookup with a null default, so a missing node or empty text gives null.
			return GetXmlNodeInnerTextByName(selectNode, xpath, nsmgr, null);
		}

		/// <summary>
		/// Selects a node by xpath and returns its decoded inner text. If no text is found defaultValue is returned.
		/// </summary>
		/// <param name="selectNode">The node you wish to look at.</param>
		/// <param name="xpath">The xpath of the node you wish to have the value from.</param>
		/// <param name="nsmgr">The namespace manager used to resolve the xpath.</param>
		/// <param name="defaultValue">The value if the node doesn't exists or is unassigned.</param>
		/// <returns>Either the inner text of the node or the given defaultValue</returns>
		static string GetXmlNodeInnerTextByName(XmlNode selectNode, string xpath, XmlNamespaceManager nsmgr, string defaultValue) {
			// The parser has already decoded the inner text once.
			return GetXmlNodeInnerTextByName(selectNode, xpath, nsmgr, defaultValue, false);
		}
		/// <summary>
		/// Returns defaultValue when the node is null, the XPath matches nothing, or the match has
		/// empty inner text. XML.DecodeXML is applied only when decode is true.
		/// </summary>
		static string GetXmlNodeInnerTextByName(XmlNode selectNode, string xpath, XmlNamespaceManager nsmgr, string defaultValue, bool decode) {
			if (selectNode != null) {
				XmlNode currNode = selectNode.SelectSingleNode(xpath, nsmgr);

				if (currNode != null && !String.IsNullOrEmpty(currNode.InnerText)) {
					if(decode){
						return XML.DecodeXML(currNode.InnerText);
					}else {
						return currNode.InnerText;
					}
				}
			}
			return defaultValue;
		}
		#endregion
		#endregion

		#region Create Excel Xml out of objects
		/// <summary>
		/// Transforms an array of objects inheriting from ExcelSheetBase into a Excel XML.
		/// </summary>
		/// <param name="selectSheets">An array of objects inheriting from ExcelSheetBase you want to create the Excel XML from.</param>
		/// <param name="selectAuthor">The name you want to used for the author element in XML head.</param>
		/// <returns>A Excel XML created from the passed in array.</returns>
		public static string ToXml(ExcelSheetBase[] selectSheets, string selectAuthor) {
			// A null array gives null instead of an empty workbook.
			if (selectSheets != null) {
				StringBuilder xmlSpreadsheet = new StringBuilder();

				// Header and styles have to come before any Worksheet. AddXmlHeader leaves the
				// Workbook element open, and it is closed after the loop.
				AddXmlHeader(selectAuthor, xmlSpreadsheet);
				AddXmlStyles(selectSheets, xmlSpreadsheet);	
				
				for( int i = 0; i < selectSheets.Length; i++ ) {
					xmlSpreadsheet.Append(" <Worksheet ss:Name=\"");
					xmlSpreadsheet.Append(XML.EncodeXML(selectSheets[i].SheetCaption));
					xmlSpreadsheet.Append("\" Type=\"");
					// The enum name written here is what ToSheets parses back to pick a reader.
					xmlSpreadsheet.Append(XML.EncodeXML(selectSheets[i].SheetType.ToString()));
					xmlSpreadsheet.Append("\" Key=\"");
					xmlSpreadsheet.Append(XML.EncodeXML(selectSheets[i].SheetKey));
					xmlSpreadsheet.AppendLine("\">");
					xmlSpreadsheet.AppendLine("  <Table>");

					switch(selectSheets[i].SheetType){
						case SheetTypeEnum.Table:
							// Content is written only when SheetType and the runtime class agree;
							// otherwise the Table element stays empty.
							if (selectSheets[i] is ExcelTableSheet)
								TableToXml((ExcelTableSheet)selectSheets[i], i, xmlSpreadsheet);
							break;
						case SheetTypeEnum.Document:
							if (selectSheets[i] is ExcelDocumentSheet)
								DocumentToXml((ExcelDocumentSheet)selectSheets[i], xmlSpreadsheet);
							break;
					}

					xmlSpreadsheet.AppendLine("  </Table>");
					AddXmlOptions(xmlSpreadsheet);
					// MetaData goes after the options inside the Worksheet, where the readers
					// query ss:MetaData.
					if (!String.IsNullOrEmpty(selectSheets[i].MetaData)) {
						xmlSpreadsheet.Append("  <ss:MetaData>");
						xmlSpreadsheet.Append(XML.EncodeXML(selectSheets[i].MetaData));
						xmlSpreadsheet.AppendLine("</ss:MetaData>");
					}
					xmlSpreadsheet.AppendLine(" </Worksheet>");
				}

				xmlSpreadsheet.Append("</Workbook>");
				return xmlSpreadsheet.ToString();
			} else
				return null;
		}

		#region private
		/// <summary>
		/// Requires that ColumnBackColors and ColumnComments be at least as long as ColumnCaptions,
		/// since they are indexed by caption position.
		/// </summary>
		static void TableToXml(ExcelTableSheet esb, int sheetNumber, StringBuilder xmlSpreadsheet) {
			int i = 0;
			// Place extra cells (note: cells that are previously unset will be assummed to be StyleID=Default )
			for (i = 0; i < esb.ColumnBackColors.Length; i++) {
				// Only coloured columns get a Column element, with a 1-based ss:Index. Example:
				// sheet 0, column 2 becomes Index 3 with StyleID "02", matching a style from
				// AddXmlStyles.
				if (NotWhiteOrEmpty(esb.ColumnBackColors[i])) {
					xmlSpreadsheet.Append("   <Column ss:Index=\"");
					xmlSpreadsheet.Append((i + 1).ToString());
					xmlSpreadsheet.Append("\" ss:StyleID=\"");
					xmlSpreadsheet.Append(sheetNumber.ToString());
					xmlSpreadsheet.Append(i.ToString());
					xmlSpreadsheet.AppendLine("\" />");
				}
			}
			// These two blank rows put the caption row at row 3, which is what XmlToTable looks
			// for.
			xmlSpreadsheet.AppendLine("   <Row/><Row/>");
			// Write cpation header
			xmlSpreadsheet.AppendLine("   <Row>");
			for (i = 0; i < esb.ColumnCaptions.Length; i++) {
				if (!String.IsNullOrEmpty(esb.ColumnCaptions[i])) {
					xmlSpreadsheet.Append("    <Cell ss:StyleID=\"");
					// A coloured column's caption uses the "Bold" child style, which takes the
					// fill from its parent and adds bold. Uncoloured captions use ColumnHeader.
					if (NotWhiteOrEmpty(esb.ColumnBackColors[i])) {
						xmlSpreadsheet.Append(sheetNumber.ToString());
						xmlSpreadsheet.Append(i.ToString());
						xmlSpreadsheet.Append("Bold");
					}
					else xmlSpreadsheet.Append("ColumnHeader");
					xmlSpreadsheet.Append("\">");
					xmlSpreadsheet.Append("<Data ss:Type=\"String\">");
					xmlSpreadsheet.Append(XML.EncodeXML(esb.ColumnCaptions[i]));
					xmlSpreadsheet.Append("</Data>");
					if (!String.IsNullOrEmpty(esb.ColumnComments[i])) {
						xmlSpreadsheet.Append("<Comment><Data>");
						xmlSpreadsheet.Append(XML.EncodeXML(esb.ColumnComments[i]));
						xmlSpreadsheet.Append("</Data></Comment>");
					}
					xmlSpreadsheet.AppendLine("</Cell>");
				}
			}
			xmlSpreadsheet.AppendLine("   </Row>");
			// Keys sit in a hidden row, which is how XmlToTable tells this row apart from data.
			xmlSpreadsheet.AppendLine("   <Row ss:Hidden=\"1\">");
			for (i = 0; i < esb.ColumnKeys.Length; i++) {
				if (!String.IsNullOrEmpty(esb.ColumnKeys[i])) {
					xmlSpreadsheet.Append("    <Cell><Data ss:Type=\"String\">");
					xmlSpreadsheet.Append(XML.EncodeXML(esb.ColumnKeys[i]));
					xmlSpreadsheet.AppendLine("</Data></Cell>");
				}
			}
			xmlSpreadsheet.AppendLine("   </Row>");
			// Write data
			foreach (String[] sArray in esb.RowData) {
				xmlSpreadsheet.AppendLine("   <Row>");
				foreach (String sElement in sArray) {
					// Every value is written as a String cell, so numbers and dates come back as
					// text.
					xmlSpreadsheet.Append("    <Cell><Data ss:Type=\"String\">");
					xmlSpreadsheet.Append(XML.EncodeXML(sElement));
					xmlSpreadsheet.AppendLine("</Data></Cell>");
				}
				xmlSpreadsheet.AppendLine("   </Row>");
			}
		}

		/// <summary>
		/// Writes blank, heading (or blank), and blank rows first, so the body always starts at row
		/// 4. XmlToDocument counts on those positions.
		/// </summary>
		static void DocumentToXml(ExcelDocumentSheet esb, StringBuilder xmlSpreadsheet) {
			xmlSpreadsheet.AppendLine("   <Row/>");
			if (!String.IsNullOrEmpty(esb.Heading)){
				xmlSpreadsheet.AppendLine("   <Row ss:AutoFitHeight=\"1\">");
				xmlSpreadsheet.Append("    <Cell ss:StyleID=\"DocumentHeading\"><Data ss:Type=\"String\">");
				xmlSpreadsheet.Append(XML.EncodeXML(esb.Heading));
				xmlSpreadsheet.AppendLine("</Data></Cell>");
				xmlSpreadsheet.AppendLine("   </Row>");
			} else xmlSpreadsheet.AppendLine("   <Row/>");

			xmlSpreadsheet.AppendLine("   <Row/>");
			if (!String.IsNullOrEmpty(esb.DocumentBody)) {
				// TrimEnd removes trailing whitespace and newlines, such as the last AppendLine
				// from XmlToDocument, so no empty final row is written. Example: "a\r\nb\n"
				// becomes rows "a" and "b".
				string[] lines = esb.DocumentBody.TrimEnd().Split(new string[] { Environment.NewLine, "\r\n", "\n" }, StringSplitOptions.None);
				for (int i = 0; i < lines.Length; i++) {
					xmlSpreadsheet.AppendLine("   <Row>");
					xmlSpreadsheet.Append("    <Cell><Data ss:Type=\"String\">");
					xmlSpreadsheet.Append(XML.EncodeXML(lines[i]));
					xmlSpreadsheet.AppendLine("</Data></Cell>");
					xmlSpreadsheet.AppendLine("   </Row>");
				}
			}
		}

		/// <summary>
		/// Opens the Workbook element without closing it; ToXml closes it after the last worksheet.
		/// </summary>
		static void AddXmlHeader(string author, StringBuilder xmlSpreadsheet) {
			xmlSpreadsheet.AppendLine("<?xml version=\"1.0\"?>");
			xmlSpreadsheet.AppendLine("<?mso-application progid=\"Excel.Sheet\"?>");
			xmlSpreadsheet.AppendLine("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"");
			xmlSpreadsheet.AppendLine(" xmlns:o=\"urn:schemas-microsoft-com:office:office\"");
			xmlSpreadsheet.AppendLine(" xmlns:x=\"urn:schemas-microsoft-com:office:excel\"");
			xmlSpreadsheet.AppendLine(" xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"");
			xmlSpreadsheet.AppendLine(" xmlns:html=\"http://www.w3.org/TR/REC-html40\">");
			xmlSpreadsheet.AppendLine(" <DocumentProperties xmlns=\"urn:schemas-microsoft-com:office:office\">");
			// With no author, the Author element is left out, and ToSheets then returns an empty
			// string.
			if (!String.IsNullOrEmpty(author))
				xmlSpreadsheet.AppendLine("  <Author>" + XML.EncodeXML(author) + "</Author>");
			xmlSpreadsheet.AppendLine(" </DocumentProperties>");
			xmlSpreadsheet.AppendLine(" <ExcelWorkbook xmlns=\"urn:schemas-microsoft-com:office:excel\">");
			xmlSpreadsheet.AppendLine("  <ProtectStructure>False</ProtectStructure>");
			xmlSpreadsheet.AppendLine("  <ProtectWindows>False</ProtectWindows>");
			xmlSpreadsheet.AppendLine(" </ExcelWorkbook>");
		}
		/// <summary>
		/// The same fixed options block is written into each worksheet.
		/// </summary>
		static void AddXmlOptions(StringBuilder xmlSpreadsheet) {
			xmlSpreadsheet.AppendLine("  <WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">");
			xmlSpreadsheet.AppendLine("   <Selected/>");
			xmlSpreadsheet.AppendLine("   <Panes>");
			xmlSpreadsheet.AppendLine("    <Pane>");
			xmlSpreadsheet.AppendLine("    </Pane>");
			xmlSpreadsheet.AppendLine("    <x:Pane>     </x:Pane>");
			xmlSpreadsheet.AppendLine("   </Panes>");
			xmlSpreadsheet.AppendLine("   <ProtectObjects>False</ProtectObjects>");
			xmlSpreadsheet.AppendLine("   <ProtectScenarios>False</ProtectScenarios>");
			xmlSpreadsheet.AppendLine("  </WorksheetOptions>");
		}
		/// <summary>
		/// The three fixed styles are the ones named directly by DocumentToXml and TableToXml.
		/// </summary>
		static void AddXmlStyles(ExcelSheetBase[] selectSheets, StringBuilder xmlSpreadsheet) {
			xmlSpreadsheet.AppendLine(" <Styles>");
			xmlSpreadsheet.AppendLine("  <Style ss:ID=\"Default\" ss:Name=\"Normal\">");
			xmlSpreadsheet.AppendLine("   <Alignment ss:Vertical=\"Bottom\"/>");
			xmlSpreadsheet.AppendLine("   <Borders/>");
			xmlSpreadsheet.AppendLine("   <Font ss:FontName=\"Calibri\" ss:Size=\"10\" ss:Color=\"#000000\"/>");
			xmlSpreadsheet.AppendLine("   <Interior/>");
			xmlSpreadsheet.AppendLine("   <NumberFormat/>");
			xmlSpreadsheet.AppendLine("   <Protection/>");
			xmlSpreadsheet.AppendLine("  </Style>");
			xmlSpreadsheet.AppendLine("  <Style ss:ID=\"DocumentHeading\">");
			xmlSpreadsheet.AppendLine("   <Font ss:FontName=\"Calibri\" ss:Size=\"12\" ss:Color=\"#000000\" ss:Bold=\"1\"/>");
			xmlSpreadsheet.AppendLine("  </Style>");
			xmlSpreadsheet.AppendLine("  <Style ss:ID=\"ColumnHeader\">");
			xmlSpreadsheet.AppendLine("   <Font ss:FontName=\"Calibri\" ss:Size=\"10\" ss:Color=\"#000000\" ss:Bold=\"1\"/>");
			xmlSpreadsheet.AppendLine("  </Style>");

			if (selectSheets != null) {
				for (int i = 0; i < selectSheets.Length; i++) {
					// Uses the same NotWhiteOrEmpty test as TableToXml, so every style ID it
					// references is defined here.
					if (selectSheets[i].SheetType == SheetTypeEnum.Table && selectSheets[i] is ExcelTableSheet) {
						for (int f = 0; f < ((ExcelTableSheet)selectSheets[i]).ColumnBackColors.Length; f++) {
							if (NotWhiteOrEmpty(((ExcelTableSheet)selectSheets[i]).ColumnBackColors[f])) {
								xmlSpreadsheet.Append("  <Style ss:ID=\"");
								xmlSpreadsheet.Append(i.ToString());
								xmlSpreadsheet.Append(f.ToString());
								xmlSpreadsheet.AppendLine("\">");
								xmlSpreadsheet.Append("   <Interior ss:Color=\"#");
								// Each channel is written as two hex digits, e.g. R=255, G=128,
								// B=0 gives "#FF8000".
								xmlSpreadsheet.Append(((ExcelTableSheet)selectSheets[i]).ColumnBackColors[f].R.ToString("X2"));
								xmlSpreadsheet.Append(((ExcelTableSheet)selectSheets[i]).ColumnBackColors[f].G.ToString("X2"));
								xmlSpreadsheet.Append(((ExcelTableSheet)selectSheets[i]).ColumnBackColors[f].B.ToString("X2"));
								xmlSpreadsheet.AppendLine("\" ss:Pattern=\"Solid\"/>");
								xmlSpreadsheet.AppendLine("  </Style>");
							}
						}
						// A second pass adds the bold caption variant, named
						// "<sheet><column>Bold", with ss:Parent pointing at the fill style above.
						for (int f = 0; f < ((ExcelTableSheet)selectSheets[i]).ColumnBackColors.Length; f++) {
							if (NotWhiteOrEmpty(((ExcelTableSheet)selectSheets[i]).ColumnBackColors[f])) {
								xmlSpreadsheet.Append("  <Style ss:ID=\"");
								xmlSpreadsheet.Append(i.ToString());
								xmlSpreadsheet.Append(f.ToString());
								xmlSpreadsheet.Append("Bold");
								xmlSpreadsheet.Append("\" ss:Parent=\"");
								xmlSpreadsheet.Append(i.ToString());
								xmlSpreadsheet.Append(f.ToString());
								xmlSpreadsheet.AppendLine("\">");
								xmlSpreadsheet.AppendLine("   <Font ss:FontName=\"Calibri\" ss:Size=\"10\" ss:Color=\"#000000\" ss:Bold=\"1\"/>");
								xmlSpreadsheet.AppendLine("  </Style>");
							}
						}
					}
				}
			}

			xmlSpreadsheet.AppendLine(" </Styles>");
		}
		/// <summary>
		/// White and Color.Empty both mean the column has no style. Color.Equals also compares how
		/// a Color was created, so a white built from ARGB values does not equal Color.White here.
		/// </summary>
		static bool NotWhiteOrEmpty(Color c) {
			if (c.IsEmpty || Color.White.Equals(c))
				return false;
			return true;
		}
		#endregion
		#endregion
	}
}
