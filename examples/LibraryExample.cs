// The library's example: an Excel XML round trip and an encryption round trip. Run it with Mono's
// csharp as the README says.
using QuavoZa.Communication;

var table = new System.Data.DataTable("people");
table.Columns.Add("name");
table.Rows.Add("Anna");
var xml = ExcelXml.ToXml(new ExcelSheetBase[] { new ExcelTableSheet("People", "people", null, table, null, null) }, "Anna");
ExcelSheetBase[] sheets; string author;
ExcelXml.ToSheets(xml, out sheets, out author);
Console.WriteLine(sheets[0].SheetCaption + " by " + author + ": " + ((ExcelTableSheet)sheets[0]).RowData[0][0]);
var secret = new Encryption(EncryptionAlgorithmEnum.Rijndael_128, Encryption.GetPasswordHash("pw"));
Console.WriteLine(System.Text.Encoding.UTF8.GetString(secret.Decrypt(secret.Encrypt(System.Text.Encoding.UTF8.GetBytes("round trip")))));
