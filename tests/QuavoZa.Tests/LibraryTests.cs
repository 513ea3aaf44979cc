/*
 * Exercises the shared library helpers directly: Excel XML sheets, DataTable helpers, value
 * comparison, XML and key-value storage, encryption, access tokens, binary forms, translation,
 * live language updates and the default logger. Most tests build data, turn it into another form
 * and back, and compare the result with the source. Only the user handler test reads from the Wide
 * fixture's data file. People supplies a small keyed table whose rows are not in name order, so
 * sorting visibly changes it. Two tests use shared places: a language cache folder on disk, and
 * the logger's file together with the global logger instance.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using QuavoZa.Communication;
using QuavoZa.Communication.Bumblebee.Language;
using QuavoZa.Communication.Bumblebee.Language.Repository;
using QuavoZa.Communication.Bumblebee.Wide;
using QuavoZa.Communication.Logging;
using QuavoZa.Communication.Translator;
using Xunit;

#pragma warning disable 618
namespace QuavoZa.Tests
{
    public class LibraryTests
    {
        /// <summary>
        /// Ids 1, 2 and 3 hold Cecilia, Adam and Bodil, so id order and name order differ. The id
        /// column is the primary key, and both columns have captions that differ from their names.
        /// </summary>
        private static DataTable People()
        {
            var table = new DataTable("people");
            table.Columns.Add("id", typeof(int)).Caption = "Identity";
            table.Columns.Add("name", typeof(string)).Caption = "Name";
            table.PrimaryKey = new[] { table.Columns[0] };
            table.Rows.Add(1, "Cecilia");
            table.Rows.Add(2, "Adam");
            table.Rows.Add(3, "Bodil");
            return table;
        }

        [Fact]
        public void ExcelXmlWritesSheetsAndReadsThemBack()
        {
            // The body contains a line break and the metadata contains XML special characters, so
            // the round trip has to keep both intact.
            var document = new ExcelDocumentSheet("Read me", "readme", "Heading", "Line one" + Environment.NewLine + "line two") { MetaData = "<meta & data>" };
            // The comment and colour arrays give a value only for the first of the two columns.
            var table = new ExcelTableSheet("People", "people", "table meta", People(), new[] { "The id" }, new[] { Color.LightGray });
            var xml = ExcelXml.ToXml(new ExcelSheetBase[] { document, table }, "Anna");

            ExcelXml.ToSheets(xml, out var sheets, out var author);
            Assert.Equal("Anna", author);
            var readDocument = Assert.IsType<ExcelDocumentSheet>(sheets[0]);
            // The body read back ends with one extra newline, so the expected value appends one to
            // the written body.
            Assert.Equal(new[] { "Read me", "readme", "Heading", document.DocumentBody + Environment.NewLine, "<meta & data>" }, new[] { readDocument.SheetCaption, readDocument.SheetKey, readDocument.Heading, readDocument.DocumentBody, readDocument.MetaData });
            var readTable = Assert.IsType<ExcelTableSheet>(sheets[1]);
            Assert.Equal(new[] { "id", "name" }, readTable.ColumnKeys);
            Assert.Equal(new[] { "Identity", "Name" }, readTable.ColumnCaptions);
            // The column with no comment given reads back with an empty comment.
            Assert.Equal(new[] { "The id", "" }, readTable.ColumnComments);
            // Rows read back as strings, row after row, in the table's id order.
            Assert.Equal(new[] { "1", "Cecilia", "2", "Adam", "3", "Bodil" }, readTable.RowData.SelectMany(x => x));
            Assert.Equal("table meta", readTable.MetaData);
            Assert.Equal(Color.LightGray.ToArgb(), readTable.ColumnBackColors[0].ToArgb());

            // Each pair of example methods must give equal results.
            Assert.Equal(ExampleOnExcelExportToBeRemoved.GetExampleDocument(), ExampleOnExcelExportToBeRemoved.GetExampleSheets());
            Assert.Equal(ExampleOnExcelExportToBeRemoved.GetExampleDocumentAbitNull(), ExampleOnExcelExportToBeRemoved.GetExampleSheetsAbitNull());
            Assert.Equal(ExampleOnExcelExportToBeRemoved.GetExampleDocumentEmpty(), ExampleOnExcelExportToBeRemoved.GetExampleSheetsNull());
        }

        [Fact]
        public void AdoHelperSortsCopiesHashesAndComparesTables()
        {
            var table = People();
            // GetSortedTable returns a new table sorted by name that keeps the id primary key. The
            // input stays in id order, so the later Equals against sorted is false, which shows
            // that row order counts.
            var sorted = AdoHelper.GetSortedTable(table, "name ASC");
            Assert.Equal(new[] { "Adam", "Bodil", "Cecilia" }, sorted.Rows.Cast<DataRow>().Select(x => x["name"]));
            Assert.Equal("id", sorted.PrimaryKey.Single().ColumnName);

            // CopyData gives a table that AdoHelper.Equals, CompareUltra.Equals and the content
            // hash all treat as equal to the source. Changing one cell in the copy then breaks
            // both equality and hash equality while the source still compares as before, so the
            // copy does not share its rows.
            var copy = AdoHelper.CopyData(table);
            Assert.True(AdoHelper.Equals(table, copy));
            Assert.True(CompareUltra.Equals(table, copy));
            Assert.Equal(AdoHelper.GetTableContentHashCode(table), AdoHelper.GetTableContentHashCode(copy));
            Assert.False(AdoHelper.Equals(table, sorted));

            copy.Rows[1]["name"] = "Adrian";
            Assert.False(AdoHelper.Equals(table, copy));
            Assert.NotEqual(AdoHelper.GetTableContentHashCode(table), AdoHelper.GetTableContentHashCode(copy));

            // SortTable reorders the given table in place. The row ids now run 1, 3, 2, yet
            // FirstColumnToIntArray gives 1, 2, 3, so its result does not follow the current row
            // order.
            AdoHelper.SortTable(table, "name DESC");
            Assert.Equal(new[] { "Cecilia", "Bodil", "Adam" }, table.Rows.Cast<DataRow>().Select(x => x["name"]));
            Assert.Equal(new[] { 1, 2, 3 }, AdoHelper.FirstColumnToIntArray(table));
        }

        [Fact]
        public void CompareUltraComparesByValue()
        {
            // Arrays, nested arrays and lists compare by content. A double and a decimal of 1.5
            // are equal, yet int 1 and long 1 are not, and null differs from the empty string.
            Assert.True(CompareUltra.Equals(new byte[] { 1, 2 }, new byte[] { 1, 2 }));
            Assert.True(CompareUltra.Equals(new object[] { 1, new[] { "a" } }, new object[] { 1, new[] { "a" } }));
            Assert.True(CompareUltra.Equals(1.5d, 1.5m));
            Assert.False(CompareUltra.Equals(1, 1L));
            Assert.True(CompareUltra.Equals(new List<string> { "x" }, new List<string> { "x" }));
            Assert.False(CompareUltra.Equals(null, ""));
            // The last argument turns off case: with true, vOz is found in QuavoZa, with false it
            // is not.
            Assert.True(CompareUltra.Contains("QuavoZa", "vOz", true));
            Assert.False(CompareUltra.Contains("QuavoZa", "vOz", false));
        }

        [Fact]
        public void XmlHelpersAndKeyValueStorage()
        {
            var doc = XML.NewDocument("root");
            // The node with text and two attributes is added first, then moved to index 1 behind
            // the second node, and its key is set to b. After a round trip through a string, the
            // node order and the values show that every step held.
            var node = XML.AddNode(doc.DocumentElement, "item", "text & more", new XmlAttributeKeyValuePair("key", "a"), new XmlAttributeKeyValuePair("values", new[] { "x", "y" }));
            XML.AddNode(doc.DocumentElement, "item", "second");
            XML.MoveNode(node, 1);
            XML.SetAttributeValue(node, "key", "b");
            var reread = XML.LoadDocument(XML.ToString(doc));
            var items = XML.FindXmlNodesByName(reread, "item");
            Assert.Equal(new[] { "second", "text & more" }, items.Select(x => x.InnerText));
            Assert.Equal("b", XML.GetAttributeValue(items[1], "key", ""));
            // An array attribute is stored as its values joined by semicolons.
            Assert.Equal("x;y", XML.GetAttributeValue(items[1], "values", ""));
            // A missing attribute returns the default that was passed in.
            Assert.Equal("none", XML.GetAttributeValue(items[0], "key", "none"));
            Assert.Equal("a &lt; b", XML.EncodeXML("a < b"));
            Assert.Equal("a < b", XML.DecodeXML("a &lt; b"));
            // An unclosed tag fails CheckIsXML, which also hands out the exception.
            Assert.False(XML.CheckIsXML("<open>", out var ex));
            Assert.NotNull(ex);

            // Keys match without regard to case. The second SetValue overwrites the first, the
            // value survives ToXML and a reload, and ClearValue with a different casing removes
            // it.
            var storage = new XMLKeyValueStorage();
            storage.SetValue("Language", "Swedish");
            storage.SetValue("LANGUAGE", "Danish");
            var loaded = new XMLKeyValueStorage(storage.ToXML());
            Assert.Equal("Danish", loaded.GetValue("language", "none"));
            loaded.ClearValue("Language");
            Assert.Equal("none", loaded.GetValue("language", "none"));
        }

        [Fact]
        public void EncryptionRoundTripsHashesAndSignatures()
        {
            var data = Encoding.UTF8.GetBytes("some secret text");
            // Each algorithm must round trip data under a random key. The first 16 bytes of the
            // output are skipped before comparing with the plain data, so the check looks at the
            // bytes after that prefix.
            foreach (var algorithm in new[] { EncryptionAlgorithmEnum.Rijndael_128, EncryptionAlgorithmEnum.DESsingle })
            {
                var key = Guid.NewGuid();
                var encrypted = new Encryption(algorithm, key).Encrypt(data);
                Assert.NotEqual(data, encrypted.Skip(16).Take(data.Length).ToArray());
                Assert.Equal(data, new Encryption(algorithm, key).Decrypt(encrypted));
                // Fixed keys and IV, so the wrong key's padding check fails every time.
                var fixedIv = new Guid("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0");
                var sealedData = new Encryption(algorithm, new Guid("11111111-2222-3333-4444-555555555555")).Encrypt(data, fixedIv);
                // The two keys differ only in their first group, and that is enough for decryption
                // to fail.
                Assert.ThrowsAny<CryptographicException>(() => new Encryption(algorithm, new Guid("99999999-2222-3333-4444-555555555555")).Decrypt(sealedData));
            }
            // GetPasswordHash gives the same result for the same input and is case-sensitive.
            Assert.Equal(Encryption.GetPasswordHash("pw"), Encryption.GetPasswordHash("pw"));
            Assert.NotEqual(Encryption.GetPasswordHash("pw"), Encryption.GetPasswordHash("pW"));
            // PlainText returns the bytes unchanged. With offset 1 and length 2, Decrypt picks 2
            // and 3 out of 1, 2, 3, 4.
            Assert.Equal(new byte[] { 2, 3 }, new Encryption(EncryptionAlgorithmEnum.PlainText, Guid.Empty).Decrypt(new byte[] { 1, 2, 3, 4 }, 1, 2));
            Assert.Equal(Guid.Empty, Encryption.KeyFromPhrase(""));
            // KeyFromPhrase gives the same key every time for a phrase longer than the 16 bytes of
            // a Guid.
            Assert.Equal(Encryption.KeyFromPhrase("a long phrase that is folded"), Encryption.KeyFromPhrase("a long phrase that is folded"));
            Assert.NotEqual(Encryption.GetChecksum(data), Encryption.GetChecksum(new byte[] { 1 }));

            // SignData takes the private key blob and VerifySignature the public one. A signature
            // made for one payload does not verify another.
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                var signature = Encryption.SignData(data, rsa.ExportCspBlob(true));
                var publicKey = rsa.ExportCspBlob(false);
                Assert.True(Encryption.VerifySignature(data, signature, publicKey));
                Assert.False(Encryption.VerifySignature(new byte[] { 1 }, signature, publicKey));
            }

            // The pool holds one key under index 7. GetEncryption returns the same instance on
            // repeated calls, and that instance round trips data.
            var pool = new EncryptionPool(new EncryptionPool.EncryptionPoolConstructorArguments { KeyIndexes = new[] { 7 }, Keys = new[] { Guid.NewGuid() }, Algorithm = EncryptionAlgorithmEnum.Rijndael_128 });
            Assert.True(pool.ContainsEncryptionKey(7));
            Assert.False(pool.ContainsEncryptionKey(8));
            Assert.Same(pool.GetEncryption(7), pool.GetEncryption(7));
            Assert.Equal(data, pool.GetEncryption(7).Decrypt(pool.GetEncryption(7).Encrypt(data)));
        }

        [Fact]
        public void UserAndSystemEncryptionsComeFromTheUserHandler()
        {
            // The handler reads users and systems from the fixture's data file, and the user key
            // is KeyFromPhrase of the username. A second call with the same handler and key
            // returns the same instance. Data it encrypts decrypts with Rijndael_128 under the
            // hash of the user's password.
            var handler = new QuavoZa.WideServer.WideUserHandler(new WideFixture().DataFile);
            var data = Encoding.UTF8.GetBytes("for anna");
            var anna = Encryption.KeyFromPhrase("anna@example.com");
            var userEncryption = UserEncryptionStorage.GetEncryptionForUser(handler, anna);
            Assert.Same(userEncryption, UserEncryptionStorage.GetEncryptionForUser(handler, anna));
            Assert.Equal(data, new Encryption(EncryptionAlgorithmEnum.Rijndael_128, Encryption.GetPasswordHash("anna123")).Decrypt(userEncryption.Encrypt(data)));

            // Systems work the same way: the encryption for CD5678 is reused, and it matches
            // FromAutheticationKey on that system's authentication key.
            var systemEncryption = SystemEncryptionStorage.GetEncryptionForSystem(handler, "CD5678");
            Assert.Same(systemEncryption, SystemEncryptionStorage.GetEncryptionForSystem(handler, "CD5678"));
            Assert.Equal(data, Encryption.FromAutheticationKey("contoso-mill-system-key").Decrypt(systemEncryption.Encrypt(data)));
        }

        [Fact]
        public void AccessTokenIsLoadedWithItsKeyAndRejectedWhenTampered()
        {
            // Only AllowAnyPermission is set, so AllowImpersonate and IsBusinessAdministrator must
            // come back false. The authentication token contains a non-ASCII letter, which tests
            // the text encoding.
            var token = new AccessTokenData
            {
                SystemId = "AB1234", SystemUserId = "anna", TokenID = new Guid("11111111-2222-3333-4444-555555555555"), SessionKey = new Guid("66666666-7777-8888-9999-aaaaaaaaaaaa"), GlobalUserID = new Guid("bbbbbbbb-cccc-dddd-eeee-ffffffffffff"),
                AllowAnyPermission = true, WideAuthenticationToken = "tøken", Metadata = new[] { new KeyValuePair<string, string>("role", "admin") }
            };
            var binary = AccessTokenDataHelper.GetTokenBinaryData("system key", token);

            // The same key string loads back every field and the metadata.
            Assert.True(AccessTokenDataHelper.TryLoadTokenData("system key", binary, out var loaded));
            Assert.Equal(new object[] { "AB1234", "anna", token.TokenID, token.SessionKey, token.GlobalUserID, false, true, false, "tøken" },
                new object[] { loaded.SystemId, loaded.SystemUserId, loaded.TokenID, loaded.SessionKey, loaded.GlobalUserID, loaded.AllowImpersonate, loaded.AllowAnyPermission, loaded.IsBusinessAdministrator, loaded.WideAuthenticationToken });
            Assert.Equal(token.Metadata, loaded.Metadata);
            // GetTyped returns the very object it is given when that object is already an
            // AccessTokenData.
            Assert.Same(loaded, AccessTokenData.GetTyped(loaded));

            // A fixed token sealed with a fixed IV, so the wrong key and the tampered byte fail the same way every time.
            var sealedToken = AccessTokenDataHelper.GetEncryption("system key").Encrypt(AccessTokenData.ToBinary(token), new Guid("0f1e2d3c-4b5a-6978-8796-a5b4c3d2e1f0"));
            // A token sealed by hand from GetEncryption and ToBinary loads just like one from
            // GetTokenBinaryData.
            Assert.True(AccessTokenDataHelper.TryLoadTokenData("system key", sealedToken, out loaded));
            // A wrong key makes the load return false and set the out value to null, without
            // throwing.
            Assert.False(AccessTokenDataHelper.TryLoadTokenData("other key", sealedToken, out var none));
            Assert.Null(none);
            // Flipping every bit of the last byte also makes the load fail.
            sealedToken[sealedToken.Length - 1] ^= 0xFF;
            Assert.False(AccessTokenDataHelper.TryLoadTokenData("system key", sealedToken, out none));

            // The returned key id is recognized by IsSystemAuthenticationKey and parsed back into
            // the system id. The key equals GetEncryptioneyFromAuthentication of the same secret.
            // A username used as a key id is not a system key.
            WideServiceHelper.GetSystemAuthenticationEncryption("AB1234", "system key", out var keyId, out var key);
            Assert.True(WideServiceHelper.IsSystemAuthenticationKey(keyId, out var systemId));
            Assert.Equal("AB1234", systemId);
            Assert.Equal(WideServiceHelper.GetEncryptioneyFromAuthentication("system key"), key);
            Assert.False(WideServiceHelper.IsSystemAuthenticationKey("anna@example.com", out systemId));
        }

        [Fact]
        public void BinaryFormsOfJoinedArraysConfigurationsChecksumsAndPermissions()
        {
            // Each part's length is kept, including the empty middle array, so splitting restores
            // three parts.
            var parts = new List<byte[]> { new byte[] { 1, 2, 3 }, new byte[0], new byte[] { 4 } };
            Assert.Equal(parts, BinaryJoiner.ToSeveralArrays(BinaryJoiner.ToOneArray(parts)));

            var configuration = new SoftwareConfigurationInformation
            {
                ID = SoftwareConfigurationInformation.SOFTWARE_CONFIG_LATEST_PUBLIC,
                KeyName = "Latest",
                FileDetails = new[] { new SoftwareConfigurationInformation.FileDetail { FileID = 5, Name = "a.dll", Path = "bin" } }
            };
            // Built from ToBinary, the configuration is equal to the original, has the same hash
            // code and keeps its file details.
            var read = new SoftwareConfigurationInformation(configuration.ToBinary());
            Assert.Equal(configuration, read);
            Assert.Equal(configuration.GetHashCode(), read.GetHashCode());
            Assert.Equal("a.dll", read.FileDetails.Single().Name);
            // FileDetail.Equals reports the differences through diff. Changing only the FileID of
            // the single entry gives two diff entries.
            Assert.False(SoftwareConfigurationInformation.FileDetail.Equals(read.FileDetails, new[] { new SoftwareConfigurationInformation.FileDetail { FileID = 6, Name = "a.dll", Path = "bin" } }, out var diff));
            Assert.Equal(2, diff.Length);

            var file = Path.GetTempFileName();
            // The file checksum is compared with the in-memory checksum at two sizes: 1000 bytes
            // and 11 MiB plus 5 bytes. Flipping one bit in the middle of the array then makes the
            // two differ.
            foreach (var length in new[] { 1000, 11 * 1024 * 1024 + 5 })
            {
                var content = new byte[length];
                new Random(length).NextBytes(content);
                File.WriteAllBytes(file, content);
                Assert.Equal(MMInfoFile.GetFileChecksum(content), MMInfoFile.GetFileChecksum(file));
                content[length / 2] ^= 1;
                Assert.NotEqual(MMInfoFile.GetFileChecksum(content), MMInfoFile.GetFileChecksum(file));
            }
            File.Delete(file);

            // Impersonate is listed twice but counted once, and ToArray gives the two permissions
            // back in this order. The full set from GetAll also survives a round trip through a
            // mask.
            var mask = SystemAccessPermissionHelper.ToMask(new[] { SystemAccessPermissionEnum.Impersonate, SystemAccessPermissionEnum.AnyCulture, SystemAccessPermissionEnum.Impersonate });
            Assert.Equal(18, mask);
            Assert.Equal(new[] { SystemAccessPermissionEnum.Impersonate, SystemAccessPermissionEnum.AnyCulture }, SystemAccessPermissionHelper.ToArray(mask));
            Assert.Equal(SystemAccessPermissionHelper.GetAll(), SystemAccessPermissionHelper.ToArray(SystemAccessPermissionHelper.ToMask(SystemAccessPermissionHelper.GetAll())));
        }

        [Fact]
        public void TranslationHelperAndTranslatorsFallBackThroughTheLanguages()
        {
            // Culture id 1053 maps to Swedish, and an unknown value such as -5 falls back to
            // English.
            Assert.Equal(LanguageEnum.Swedish, LanguageConverter.GetLanguage(1053));
            Assert.Equal(LanguageEnum.English, LanguageConverter.GetLanguage(-5));
            Assert.Equal(2052, LanguageConverter.GetCultureID(LanguageEnum.SimplifiedChinese));
            Assert.Equal("Swedish (Finland)", LanguageConverter.GetMoreFriendlyName(LanguageEnum.SwedishFinland));
            Assert.DoesNotContain(LanguageEnum.Default, LanguageConverter.GetRealLanguages());

            // Text after ¤ is a comment, {<user>} is a tag and [ARG1] is an argument. A text that
            // is only a comment is not translatable.
            var text = "Hello {<user>} [ARG1]¤a greeting";
            Assert.True(TranslationHelper.IsTranslatable(text));
            Assert.False(TranslationHelper.IsTranslatable("¤only a comment"));
            TranslationHelper.SeparateTextFromComment(text, out var plain, out var comment);
            Assert.Equal(new[] { "Hello {<user>} [ARG1]", "a greeting" }, new[] { plain, comment });
            // The comment and the tag braces are dropped, leaving user and [ARG1].
            Assert.Equal("Hello user [ARG1]", TranslationHelper.ClearAllTagsButArguments(text));
            // A null argument leaves its placeholder in place.
            Assert.Equal("Hi Anna and [ARG2]", TranslationHelper.ReplaceArguments("Hi [ARG1] and [ARG2]", new object[] { "Anna", null }));
            Assert.Equal(TranslationHelper.GetID(text), TranslationHelper.GetID(text));
            Assert.NotEqual(TranslationHelper.GetID(text), TranslationHelper.GetID("Hello¤"));
            Assert.Equal(LanguageEnum.Swedish, TranslationHelper.GetReplacementLanguage(LanguageEnum.SwedishFinland));

            // English holds the phrase for text, and Swedish holds only Bye. For SwedishFinland
            // the translator takes Bye from Swedish and falls back to English for text, filling
            // ARG1. German returns the plain text without its comment. A text without ¤ comes back
            // unchanged, placeholder included, even when an argument is passed.
            var english = new PhraseProviderFromRepository(new LanguageRepository(1, LanguageEnum.English, new[] { new Phrase(TranslationHelper.GetID(text), "Welcome [ARG1]") }));
            var swedish = new PhraseProviderFromRepository(new LanguageRepository(1, LanguageEnum.Swedish, new[] { new Phrase(TranslationHelper.GetID("Bye¤"), "Hej då") }));
            var translators = new TranslatorProvider(new IPhraseProvider[] { english, swedish });
            Assert.Equal("Hej då", translators.GetTranslator(LanguageEnum.SwedishFinland).GetText("Bye¤"));
            Assert.Equal("Welcome Anna", translators.GetTranslator(LanguageEnum.SwedishFinland).GetText(text, "Anna"));
            Assert.Equal("Bye", translators.GetTranslator(LanguageEnum.German).GetText("Bye¤"));
            Assert.Equal("Not marked [ARG1]", translators.GetTranslator(LanguageEnum.Swedish).GetText("Not marked [ARG1]", "x"));
        }

        /// <summary>
        /// A fake language service that offers Danish at version 4 and counts downloads. Each
        /// download is a repository holding one phrase.
        /// </summary>
        private class LanguageService : IWideLanguageService
        {
            public int Downloads;
            public IEnumerable<KeyValuePair<long, LanguageEnum>> GetSupportedLanguagesByVersion()
            {
                return new[] { new KeyValuePair<long, LanguageEnum>(4, LanguageEnum.Danish) };
            }

            public byte[] GetLatestLanguageResource(LanguageEnum lang)
            {
                Downloads++;
                return new LanguageRepository(4, lang, new[] { new Phrase(TranslationHelper.GetID("Yes¤"), "Ja") }).ToBinary();
            }
        }

        [Fact]
        public void LiveUpdatePhrasesAreDownloadedOnceAndCachedOnDisk()
        {
            // A new provider is built in each of two rounds. Since the phrase may arrive after the
            // call, each round polls for up to ten seconds. Downloads stays at 1 in the second
            // round, so that round is served without asking the service again, and the cache ends
            // up holding a file for Danish named after version 4.
            var cache = new TempFolderService().GetLanguageCacheFolder();
            var service = new LanguageService();
            foreach (var expectedDownloads in new[] { 1, 1 })
            {
                var translator = new TranslatorProvider(LiveUpdatePhrasesFailSafe.GetLiveUpdatePhraseProviders(service, cache)).GetTranslator(LanguageEnum.Danish);
                var waited = System.Diagnostics.Stopwatch.StartNew();
                while (translator.GetText("Yes¤") != "Ja" && waited.Elapsed < TimeSpan.FromSeconds(10))
                {
                    System.Threading.Thread.Sleep(10);
                }
                Assert.Equal("Ja", translator.GetText("Yes¤"));
                Assert.Equal(expectedDownloads, service.Downloads);
            }
            Assert.True(File.Exists(Path.Combine(cache, "Danish", "4.data")));
        }

        [Fact]
        public void DefaultLoggerWritesEnabledLevelsToTheConfiguredFile()
        {
            // No quavoZaLogger section: a new file in the common application data folder.
            var logger = new QuavoZaDefaultLogger(new QuavoZaLogConfigProvider());
            var path = logger.GetConfig().Path;
            Assert.StartsWith(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + @"\QuavoZa\Version8\", path);
            Assert.EndsWith(".log", path);
            Directory.CreateDirectory(Path.GetDirectoryName(path)); // the launcher's FolderService makes it on a user's machine
            // Debug and Fatal are written. With IsErrorEnabled off the error is dropped, and an
            // error with an exception adds a second line with the exception's type and message.
            logger.Debug($"debug {42}");
            logger.Fatal($"fatal is on by default");
            logger.IsErrorEnabled = false;
            logger.Error($"error is off");
            logger.IsErrorEnabled = true;
            logger.Error($"error is on", new InvalidOperationException("boom"));

            // Setting LoggerInstance routes the loggers from QuavoZaLogManager to this instance,
            // so the manager's line lands in the same file.
            QuavoZaDefaultLoggerProvider.LoggerInstance = logger;
            QuavoZaLogManager.GetLogger(typeof(LibraryTests)).Debug($"through the manager");

            var lines = File.ReadAllLines(path);
            Assert.Equal(new[] { "debug 42", "fatal is on by default", "error is on", "Exception thrown: System.InvalidOperationException, boom", "through the manager" }, lines);

            // A logger on a writer has no config, and threads logging together keep their lines whole.
            var text = new StringBuilder();
            var shared = new QuavoZaDefaultLogger(text);
            Assert.Null(shared.GetConfig());
            // Sorting by the number in the second word restores 0 to 1999, so any interleaved,
            // split or missing line fails the comparison.
            System.Threading.Tasks.Parallel.For(0, 2000, i => shared.Info($"line {i} of the shared log"));
            var written = text.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(Enumerable.Range(0, 2000).Select(i => $"line {i} of the shared log"), written.OrderBy(x => int.Parse(x.Split(' ')[1])));
        }
    }
}
