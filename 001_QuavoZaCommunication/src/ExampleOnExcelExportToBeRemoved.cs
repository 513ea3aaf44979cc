/*
 * Builds fixed sample workbooks with ExcelXml. Each GetExampleDocument variant fills one
 * ExcelDocumentSheet of free text and one ExcelTableSheet of three columns and three rows, then
 * passes both, in that order, to ExcelXml.ToXml with a document-level string. The variants differ
 * only in their inputs: full values, nulls, empty strings, or a mix. Each GetExampleSheets variant
 * parses the matching document back with ExcelXml.ToSheets and serializes the recovered sheets
 * again, so the two outputs can be compared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace QuavoZa.Communication
{
  /// <summary>
  /// Static methods for using ExcelXml
  /// Deprecated, use QuavoZa.Utils.Excel.ExampleOnExcelExportToBeRemoved instead
  /// </summary>
  [Obsolete("Deprecated, use QuavoZa.Utils.Excel.ExampleOnExcelExportToBeRemoved instead")]
  public class ExampleOnExcelExportToBeRemoved
  {
    /// <summary>
    /// Outputs example ExcelXml produced from examples XML.
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleDocument() {
      ExcelDocumentSheet instructions = new ExcelDocumentSheet();
      // Environment.NewLine puts a line break inside the body, so the output shows how a two-line
      // text is written.
      instructions.DocumentBody = "Here is just some text" + Environment.NewLine + "written on two rows";
      instructions.Heading = "Here is the header!";
      instructions.SheetCaption = "just some instructions";
      instructions.SheetKey = "instruction";
      // The metadata holds characters such as <, > and & that are special in XML, so the output
      // shows how ToXml writes them.
      instructions.MetaData = "This is Meta Data! dodge this <><:}{}>?><!@)(*$#*)#%@^???//??";

      ExcelTableSheet data = new ExcelTableSheet();
      // Each per-column array has three entries, one per column, in the same order as ColumnKeys
      // and each row below.
      data.ColumnBackColors = new Color[] { Color.LightGray, Color.White, Color.White };
      data.ColumnCaptions = new string[] { "Identity", "Number", "Name" };
      data.ColumnComments = new string[] { "Here is some tip about the identity column", string.Empty, string.Empty };
      data.ColumnKeys = new string[] { "col1", "col2", "col3" };
      data.MetaData = "Some more Meta Data! dodge this <><:}{}>?><!@)(*$#*)#%@^???//??";
      // Each row is one string per column, in column order.
      List<string[]> rows = new List<string[]>();
      rows.Add(new string[] { "123", "X300", "Some name" });
      rows.Add(new string[] { "150", "X400", "Some other name" });
      rows.Add(new string[] { "156", "X550", "Here is one more" });
      data.RowData = rows;
      data.SheetCaption = "Import data";
      data.SheetKey = "data";

      // The sheet order in the array is instruction sheet first, then data; the second argument is
      // the document-level string that ToSheets hands back as documentData.
      return ExcelXml.ToXml(new ExcelSheetBase[] { instructions, data }, "John Doe");
    }

    /// <summary>
    /// Outputs example ExcelXml produced from examples XML, nulls all over
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleDocumentNull() {
      // Same shape as GetExampleDocument, with every reference-type value left null, to show how
      // ToXml treats missing values.
      ExcelDocumentSheet instructions = new ExcelDocumentSheet();
      instructions.DocumentBody = null;
      instructions.Heading = null;
      instructions.SheetCaption = null;
      instructions.SheetKey = null;
      instructions.MetaData = null;

      ExcelTableSheet data = new ExcelTableSheet();
      // Color is a struct, so a new Color[3] holds three Color.Empty values rather than nulls.
      data.ColumnBackColors = new Color[3];
      data.ColumnCaptions = new string[3];
      data.ColumnComments = new string[3];
      data.ColumnKeys = new string[3];
      data.MetaData = null;
      List<string[]> rows = new List<string[]>();
      // Each new string[3] is a row of three null cells, keeping the row width equal to the column
      // count.
      rows.Add(new string[3]);
      rows.Add(new string[3]);
      rows.Add(new string[3]);
      data.RowData = rows;
      data.SheetCaption = null;
      data.SheetKey = null;

      return ExcelXml.ToXml(new ExcelSheetBase[] { instructions, data }, null);
    }

    /// <summary>
    /// Outputs example ExcelXml produced from examples XML, empty strings all over
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleDocumentEmpty() {
      // Same shape as GetExampleDocument, with every string set to string.Empty, so its output can
      // be set beside the null variant.
      ExcelDocumentSheet instructions = new ExcelDocumentSheet();
      instructions.DocumentBody = string.Empty;
      instructions.Heading = string.Empty;
      instructions.SheetCaption = string.Empty;
      instructions.SheetKey = string.Empty;
      instructions.MetaData = string.Empty;

      ExcelTableSheet data = new ExcelTableSheet();
      // No colours are given, so all three stay Color.Empty, as in the null variant.
      data.ColumnBackColors = new Color[3];
      data.ColumnCaptions = new string[] { string.Empty, string.Empty, string.Empty };
      data.ColumnComments = new string[] { string.Empty, string.Empty, string.Empty };
      data.ColumnKeys = new string[] { string.Empty, string.Empty, string.Empty };
      data.MetaData = string.Empty;
      List<string[]> rows = new List<string[]>();
      rows.Add(new string[] { string.Empty, string.Empty, string.Empty });
      rows.Add(new string[] { string.Empty, string.Empty, string.Empty });
      rows.Add(new string[] { string.Empty, string.Empty, string.Empty });
      data.RowData = rows;
      data.SheetCaption = string.Empty;
      data.SheetKey = string.Empty;

      return ExcelXml.ToXml(new ExcelSheetBase[] { instructions, data }, string.Empty);
    }

    /// <summary>
    /// Outputs example ExcelXml produced from examples XML, nulls all over
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleDocumentAbitNull() {
      // Mixes filled, null and empty values within one sheet, column and row, so only some cells
      // are missing.
      ExcelDocumentSheet instructions = new ExcelDocumentSheet();
      instructions.DocumentBody = null;
      instructions.Heading = null;
      instructions.SheetCaption = "just some instructions";
      instructions.SheetKey = null;
      instructions.MetaData = null;

      ExcelTableSheet data = new ExcelTableSheet();
      data.ColumnBackColors = new Color[] { Color.LightGray, Color.White, Color.White };
      // Only the first column keeps a caption and key; columns two and three have null ones.
      data.ColumnCaptions = new string[] { "Identity", null, null };
      data.ColumnComments = new string[] { null, string.Empty, string.Empty };
      data.ColumnKeys = new string[] { "col1", null, null };
      data.MetaData = null;
      List<string[]> rows = new List<string[]>();
      // Each row leaves a different cell null: the second, third and first in turn.
      rows.Add(new string[] { "123", null, "Some name" });
      rows.Add(new string[] { "150", "X400", null });
      rows.Add(new string[] { null, "X550", "Here is one more" });
      data.RowData = rows;
      data.SheetCaption = "Import data";
      data.SheetKey = null;

      return ExcelXml.ToXml(new ExcelSheetBase[] { instructions, data }, null);
    }

    /// <summary>
    /// Outputs example ExcelXml produced by splitting exsampleDocument
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleSheets() {
      string documentData;
      ExcelSheetBase[] sheets;
      // ToSheets fills both out parameters from the XML text of GetExampleDocument; these two
      // locals are unset until it returns.
      ExcelXml.ToSheets(ExampleOnExcelExportToBeRemoved.GetExampleDocument(), out sheets, out documentData);
      // Serializing the recovered sheets with the recovered document string gives output to
      // compare with GetExampleDocument.
      return ExcelXml.ToXml(sheets, documentData);
    }

    /// <summary>
    /// Outputs example ExcelXml produced by splitting exsampleDocument, nulls all over
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleSheetsNull() {
      string documentData;
      ExcelSheetBase[] sheets;
      // Same round trip as GetExampleSheets, starting from the all-null document.
      ExcelXml.ToSheets(ExampleOnExcelExportToBeRemoved.GetExampleDocumentNull(), out sheets, out documentData);
      return ExcelXml.ToXml(sheets, documentData);
    }

    /// <summary>
    /// Outputs example ExcelXml produced by splitting exsampleDocument, empty strings all over
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleSheetsEmpty() {
      string documentData;
      ExcelSheetBase[] sheets;
      // Same round trip, starting from the all-empty-string document.
      ExcelXml.ToSheets(ExampleOnExcelExportToBeRemoved.GetExampleDocumentEmpty(), out sheets, out documentData);
      return ExcelXml.ToXml(sheets, documentData);
    }

    /// <summary>
    /// Outputs example ExcelXml produced by splitting exsampleDocument, nulls all over
    /// </summary>
    /// <returns>Excelxml output</returns>
    public static string GetExampleSheetsAbitNull() {
      string documentData;
      ExcelSheetBase[] sheets;
      // Same round trip, starting from the mixed document.
      ExcelXml.ToSheets(ExampleOnExcelExportToBeRemoved.GetExampleDocumentAbitNull(), out sheets, out documentData);
      return ExcelXml.ToXml(sheets, documentData);
    }
  }
}
